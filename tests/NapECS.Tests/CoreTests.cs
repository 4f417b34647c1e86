/*
 * Checks the building blocks outside any world: object pooling, id generation, the singleton
 * registry with its lookup by name, and assertion output written to standard error.
 */
using System;
using System.IO;
using Nap.NapECS;
using Xunit;

// The component pools and the world manager are static and shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nap.NapECS.Tests
{
    public class CoreTests
    {
        private class Pooled : IResetable
        {
            /// <summary>
            /// The test sets this and Reset clears it, so it shows whether a recycled object was
            /// reset.
            /// </summary>
            public bool dirty;

            public void Reset()
            {
                dirty = false;
            }
        }

        private class Named
        {
        }

        private class Disposable : IDisposable, ICreatable
        {
            public int created;
            public bool disposed;

            public void Create()
            {
                created++;
            }

            public void Dispose()
            {
                disposed = true;
            }
        }

        [Fact]
        public void PoolHandsOutDistinctObjectsAndResetsRecycledOnes()
        {
            var pool = new ObjectPool<Pooled>(2, 1, null, null);
            Pooled first = pool.Spawn();
            Pooled second = pool.Spawn();
            Assert.NotSame(first, second);

            first.dirty = true;
            pool.Recycle(first);
            Pooled again = pool.Spawn();
            // After Recycle, the next Spawn is expected to hand back that same object with Reset
            // applied, so dirty is false again.
            Assert.Same(first, again);
            Assert.False(again.dirty);
        }

        [Fact]
        public void GenericPooledComponentNewGivesTwoComponents()
        {
            // Two calls without any recycling must give two objects.
            Assert.NotSame(GenericPooledComponent<Position>.New(), GenericPooledComponent<Position>.New());
        }

        [Fact]
        public void IdGeneratorsStartOnePastTheirStartId()
        {
            var entityIds = new EcsIdGenerator(EcsIdGenerator.EntityStartID);
            // Ids come one past the start: EntityStartID gives 1 and then 2.
            Assert.Equal(1u, entityIds.GetId());
            Assert.Equal(2u, entityIds.GetId());
            Assert.Equal(EcsIdGenerator.ComponentStartID + 1, new EcsIdGenerator(EcsIdGenerator.ComponentStartID).GetId());
        }

        [Fact]
        public void SingletonsRegisterAndProtectedNamesStay()
        {
            Named named = Singleton<Named>.Ins;
            Assert.Same(named, Singleton<Named>.Ins);
            Assert.Same(named, SingletonManager.GetSingletonInstance("Named"));
            // Destroy drops the name from the registry; the next Ins makes and registers a fresh
            // instance, which RemoveSingletonInstance then drops.
            Singleton<Named>.Destroy();
            Assert.Null(SingletonManager.GetSingletonInstance("Named"));
            Assert.Same(Singleton<Named>.Ins, SingletonManager.GetSingletonInstance("Named"));
            SingletonManager.RemoveSingletonInstance("Named");
            Assert.Null(SingletonManager.GetSingletonInstance("Named"));

            var provider = new object();
            SingletonManager.AddSingletonInstance(provider, "InterfaceProvider");
            SingletonManager.RemoveSingletonInstance("InterfaceProvider");
            // InterfaceProvider is a name the registry keeps, so removing it leaves the instance
            // in place.
            Assert.Same(provider, SingletonManager.GetSingletonInstance("InterfaceProvider"));

            Disposable disposable = SingletonDisposable<Disposable>.Ins;
            // Ins calls Create exactly once on the instance it makes.
            Assert.Equal(1, disposable.created);
            Assert.Same(disposable, SingletonDisposable<Disposable>.GetInstance());
            SingletonDisposable<Disposable>.CleanInstance();
            // CleanInstance disposes the instance and clears it, so Ins then returns null.
            Assert.True(disposable.disposed);
            Assert.Null(SingletonDisposable<Disposable>.Ins);
        }

        [Fact]
        public void AssertWritesOnlyForAFalseCondition()
        {
            TextWriter error = Console.Error;
            var writer = new StringWriter();
            Console.SetError(writer);
            try
            {
                NapDebug.Assert(true, "kept quiet");
                NapDebug.Assert(false, "speed below zero");
            }
            finally
            {
                // Console.Error is put back in finally, so later tests keep writing to the real
                // stream even if an assertion throws.
                Console.SetError(error);
            }
            // Only the false condition writes, as one line.
            Assert.Equal("Assertion failed: speed below zero" + Environment.NewLine, writer.ToString());
        }
    }
}
