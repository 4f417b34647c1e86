/*
 * Checks filters against a live world. The tests cover which entities a filter holds as components
 * and entities change, and the order of its add, post and remove callbacks. They also cover
 * iteration with ForEach, lookups with Query, and how a WaitReady type keeps an entity out until
 * its component is ready. Each test makes its own world and destroys it at the end.
 */
using System.Collections.Generic;
using Nap.NapECS;
using Xunit;

namespace Nap.NapECS.Tests
{
    public class FilterTests
    {
        private static EcsEntity Create(EcsWorld world, params EcsComponent[] components)
        {
            return world.CreateEntity(new List<EcsComponent>(components));
        }

        [Fact]
        public void FilterFollowsEveryChange()
        {
            EcsWorld world = EcsWorldManager.Ins.CreateWorld();
            EcsEntity moving = Create(world, GenericPooledComponent<Position>.New(world), GenericPooledComponent<Velocity>.New(world));
            var frozen = GenericPooledComponent<Frozen>.New(world);
            // Ids follow creation order: moving is 1, stopped is 2 and still is 3; stopped has
            // both included components but is Frozen.
            EcsEntity stopped = Create(world, GenericPooledComponent<Position>.New(world), GenericPooledComponent<Velocity>.New(world), frozen);
            EcsEntity still = Create(world, GenericPooledComponent<Position>.New(world));

            EcsFilter filter = new EcsFilter().Include<Position, Velocity>().Exclude<Frozen>();
            var events = new List<string>();
            filter.OnAddEntityAction = e => events.Add("add " + e.id);
            filter.OnPostAddEntityAction = e => events.Add("post " + e.id);
            filter.OnRemoveEntityAction = e => events.Add("remove " + e.id);
            // Entities already in the world are matched when the filter is added, so only moving
            // enters here.
            world.AddFilter(filter);
            Assert.True(filter.Contains(moving));
            Assert.False(filter.Contains(stopped));
            Assert.False(filter.Contains(still));

            world.AddComponentToEntity(still, GenericPooledComponent<Velocity>.New(world));
            world.RemoveComponentFromEntity(stopped, frozen);
            var velocity = new List<EcsComponent> { moving.GetComponent<Velocity>() };
            world.DisableComponentFromEntity(moving, velocity);
            world.EnableComponentFromEntity(moving, velocity);
            world.RemoveComponentFromEntity(still, still.GetComponent<Position>());
            world.DestroyEntity(stopped, null);
            // Trace: adding the filter gives add 1 and post 1, and Velocity on still gives add 3
            // and post 3. Dropping Frozen gives add 2 and post 2, disabling Velocity removes 1,
            // and enabling it adds 1 back. Losing Position removes 3 and destroying stopped
            // removes 2. Entering fires add then post, while leaving fires only remove.
            Assert.Equal(new[] { "add 1", "post 1", "add 3", "post 3", "add 2", "post 2",
                "remove 1", "add 1", "post 1", "remove 3", "remove 2" }, events);
            Assert.True(filter.Contains(moving));

            world.RemoveFilter(filter);
            // Once removed, the filter is emptied and no longer follows changes in the world.
            Assert.False(filter.Contains(moving));
            world.AddComponentToEntity(still, GenericPooledComponent<Position>.New(world));
            Assert.False(filter.Contains(still));
            EcsWorldManager.Ins.DestroyWorld(world);
        }

        [Fact]
        public void ForEachGivesMatchingPairsAndSkipsPausedAndDestroyed()
        {
            EcsWorld world = EcsWorldManager.Ins.CreateWorld();
            EcsFilter filter = new EcsFilter().Include<Position, Velocity>();
            world.AddFilter(filter);
            var velocity = GenericPooledComponent<Velocity>.New(world);
            velocity.x = 2;
            EcsEntity first = Create(world, GenericPooledComponent<Position>.New(world), velocity);
            EcsEntity paused = Create(world, GenericPooledComponent<Position>.New(world), GenericPooledComponent<Velocity>.New(world));
            paused.IsPause = true;
            EcsEntity last = Create(world, GenericPooledComponent<Position>.New(world), GenericPooledComponent<Velocity>.New(world));

            var seen = new List<uint>();
            // The type arguments need not follow Include's order; first's Velocity of 2 takes its
            // x from 0 to 2.
            filter.ForEach<Velocity, Position>((v, p) =>
            {
                seen.Add(p.entityId);
                p.x += v.x;
                // Destroying last during the loop keeps it from being visited, and paused is
                // skipped, so only first is seen.
                world.DestroyEntity(last, null);
            });
            Assert.Equal(new[] { first.id }, seen);
            Assert.Equal(2, first.GetComponent<Position>().x);

            seen.Clear();
            paused.IsPause = false;
            filter.ForEach<Position>(p => seen.Add(p.entityId));
            // Once unpaused, paused is visited again, while last stays gone.
            Assert.Equal(new[] { first.id, paused.id }, seen);
            EcsWorldManager.Ins.DestroyWorld(world);
        }

        [Fact]
        public void QueryGivesComponentsOnlyForEntitiesInTheFilter()
        {
            EcsWorld world = EcsWorldManager.Ins.CreateWorld();
            EcsFilter filter = new EcsFilter().Include<Position>();
            world.AddFilter(filter);
            var position = GenericPooledComponent<Position>.New(world);
            var velocity = GenericPooledComponent<Velocity>.New(world);
            EcsEntity entity = Create(world, position, velocity);
            EcsEntity outside = Create(world, GenericPooledComponent<Velocity>.New(world));

            Position p;
            Velocity v;
            filter.Query(entity, out p, out v);
            Assert.Same(position, p);
            Assert.Same(velocity, v);
            filter.Query(entity.id, out v);
            Assert.Same(velocity, v);
            // outside has a Velocity but no Position, so it is not in the filter and Query gives
            // null.
            filter.Query(outside, out v);
            Assert.Null(v);
            // An id with no entity gives null for every out value.
            filter.Query(999u, out p, out v);
            Assert.Null(p);
            Assert.Null(v);
            EcsWorldManager.Ins.DestroyWorld(world);
        }

        [Fact]
        public void AsyncComponentHoldsItsEntityBackUntilReady()
        {
            EcsWorld world = EcsWorldManager.Ins.CreateWorld();
            // WaitReady keeps an entity with a Loader out of iteration until that Loader is ready.
            EcsFilter filter = new EcsFilter().Include<Position>().WaitReady<Loader>();
            var other = new LoadingFilter();
            var stages = new List<string>();
            filter.OnEntityReadyPreAction = id => stages.Add("pre " + id);
            filter.OnEntityReadyAction = id => stages.Add("ready " + id);
            filter.OnEntityReadyPostAction = id => stages.Add("post " + id);
            other.OnEntityReadyPostAction = id => stages.Add("other " + id);
            world.AddFilter(filter);
            world.AddFilter(other);
            var loader = GenericPooledComponent<Loader>.New(world);
            EcsEntity entity = Create(world, GenericPooledComponent<Position>.New(world), loader);

            var seen = new List<uint>();
            filter.ForEach<Position>(p => seen.Add(p.entityId));
            // Loader made itself async in OnPostInit, so the entity is held back.
            Assert.Empty(seen);

            loader.Finish();
            loader.Finish();
            // The second Finish fires nothing more: each stage runs once, this filter's three
            // first and then the other filter's post.
            Assert.Equal(new[] { "pre 1", "ready 1", "post 1", "other 1" }, stages);
            filter.ForEach<Position>(p => seen.Add(p.entityId));
            other.ForEach<Position>(p => seen.Add(p.entityId));
            // Once ready, the entity is visited through both filters.
            Assert.Equal(new[] { entity.id, entity.id }, seen);
            EcsWorldManager.Ins.DestroyWorld(world);
        }
    }
}
