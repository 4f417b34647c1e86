/*
 * Checks how a world builds and runs systems: which types it instantiates, in what order, which
 * world calls reach which system phases, and what OnDestroy leaves behind. Every system here
 * derives from RecordingSystem, whose phases append TypeName.phase to a shared log that the tests
 * compare.
 */
using System;
using System.Collections.Generic;
using Nap.NapECS;
using Xunit;

namespace Nap.NapECS.Tests
{
    public abstract class RecordingSystem : EcsSystem
    {
        /// <summary>
        /// Static and shared by all systems and tests; each test clears it before the calls it
        /// checks.
        /// </summary>
        public static List<string> log = new List<string>();

        public EcsFilter filter;

        private void Record(string phase)
        {
            log.Add(GetType().Name + "." + phase);
        }

        public override void CreateFilters(EcsWorld world)
        {
            // Each created system adds one filter here, which is why the world's filter list holds
            // two.
            filter = new EcsFilter().Include<Position>();
            world.AddFilter(filter);
            Record("CreateFilters");
        }

        public override void Start() { Record("Start"); }
        public override void Update(float deltaTime) { Record("Update"); }
        public override void LateUpdate(float deltaTime) { Record("LateUpdate"); }
        public override void LateUpdateAgain(float deltaTime) { Record("LateUpdateAgain"); }
        public override void PostLateUpdate(float deltaTime) { Record("PostLateUpdate"); }
        public override void FixedUpdate(float deltaTime) { Record("FixedUpdate"); }
        public override void FixedUpdateAgain(float deltaTime) { Record("FixedUpdateAgain"); }
        public override void WaitForFixedUpdate() { Record("WaitForFixedUpdate"); }
        public override void OnDestroy() { Record("OnDestroy"); }
    }

    /// <summary>
    /// RunAfter puts this system after FirstSystem, even though FirstSystem is listed after it.
    /// </summary>
    [EcsSystem(Enable = true, RunAfter = typeof(FirstSystem))]
    public class SecondSystem : RecordingSystem
    {
    }

    [EcsSystem(Enable = true)]
    public class FirstSystem : RecordingSystem
    {
    }

    /// <summary>
    /// Marked but without Enable = true, so CreateSystems leaves it out.
    /// </summary>
    [EcsSystem]
    public class DisabledSystem : RecordingSystem
    {
    }

    public class UnmarkedSystem : RecordingSystem
    {
    }

    public class SystemTests
    {
        private static EcsWorld CreateWorldWithSystems()
        {
            EcsWorld world = EcsWorldManager.Ins.CreateWorld();
            RecordingSystem.log.Clear();
            // The list puts SecondSystem first and also holds the abstract base, a disabled type
            // and an unmarked type; only FirstSystem and SecondSystem are expected to be made.
            world.CreateSystems(new[] { typeof(SecondSystem), typeof(DisabledSystem), typeof(UnmarkedSystem), typeof(RecordingSystem), typeof(FirstSystem) });
            return world;
        }

        [Fact]
        public void CreateSystemsMakesEnabledSystemsInRunAfterOrder()
        {
            EcsWorld world = CreateWorldWithSystems();
            Assert.Equal(new[] { "FirstSystem.CreateFilters", "SecondSystem.CreateFilters" }, RecordingSystem.log);
            Assert.Equal(2, world.filterGroup.filterList.Count);
            Assert.NotNull(world.GetSystem<FirstSystem>(world));
            Assert.NotNull(world.GetSystem<SecondSystem>(world));
            Assert.Null(world.GetSystem<DisabledSystem>(world));
            Assert.Null(world.GetSystem<UnmarkedSystem>(world));
            EcsWorldManager.Ins.DestroyWorld(world);
        }

        [Fact]
        public void FrameReachesEveryPhaseOfEverySystem()
        {
            EcsWorld world = CreateWorldWithSystems();
            RecordingSystem.log.Clear();
            world.Start();
            world.Update(0.1f);
            world.LateUpdate(0.1f);
            world.PostLateUpdate(0.1f);
            world.FixedUpdate(0.02f);
            world.WaitForFixedUpdate();
            var expected = new List<string>();
            // Each world call reaches every system in run order. LateUpdate also brings
            // LateUpdateAgain and FixedUpdate brings FixedUpdateAgain, so eight phases log sixteen
            // lines.
            foreach (string phase in new[] { "Start", "Update", "LateUpdate", "LateUpdateAgain", "PostLateUpdate", "FixedUpdate", "FixedUpdateAgain", "WaitForFixedUpdate" })
            {
                expected.Add("FirstSystem." + phase);
                expected.Add("SecondSystem." + phase);
            }
            Assert.Equal(expected, RecordingSystem.log);

            world.Update(0.1f);
            // After two Update calls, frameCount is expected to be 2.
            Assert.Equal(2u, world.frameCount);
            EcsWorldManager.Ins.DestroyWorld(world);
        }

        [Fact]
        public void OnDestroyEndsSystemsAndEmptiesTheWorld()
        {
            EcsWorld world = CreateWorldWithSystems();
            var position = GenericPooledComponent<Position>.New(world);
            world.CreateEntity(new List<EcsComponent> { position });
            RecordingSystem.log.Clear();

            world.OnDestroy();
            // OnDestroy reaches the systems in run order, then empties the system, entity and
            // filter lists.
            Assert.Equal(new[] { "FirstSystem.OnDestroy", "SecondSystem.OnDestroy" }, RecordingSystem.log);
            Assert.Equal(0, world.systemGroup.systemList.Count);
            Assert.Equal(0, world.entityGroup.entityList.Count);
            Assert.Empty(world.filterGroup.filterList);
            // The entity's Position goes back to its pool, so the next New hands out that same
            // object.
            Assert.Same(position, GenericPooledComponent<Position>.New(world));
            EcsWorldManager.Ins.DestroyWorld(world);
        }
    }
}
