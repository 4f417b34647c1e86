/*
 * Checks the world and its manager: creating and destroying worlds, and how entities and
 * components get ids and are found. It also checks what happens to components that are removed,
 * disabled or destroyed with their entity. Tests on the default world undo their own entities,
 * since that world persists between tests.
 */
using System.Collections.Generic;
using Nap.NapECS;
using Xunit;

namespace Nap.NapECS.Tests
{
    public class WorldTests
    {
        [Fact]
        public void ManagerKeepsItsWorlds()
        {
            EcsWorldManager manager = EcsWorldManager.Ins;
            Assert.Same(manager, EcsWorldManager.GetInstance());
            // The default world is in the manager's list from the start.
            Assert.Contains(manager.defaultWorld, manager.worldList);

            EcsWorld world = manager.CreateWorld();
            EcsEntity entity = world.CreateEntity(new List<EcsComponent> { GenericPooledComponent<Position>.New(world) });
            Assert.Contains(world, manager.worldList);
            manager.DestroyWorld(world);
            Assert.DoesNotContain(world, manager.worldList);
            // Destroying a world empties it and strips the components from its entities.
            Assert.Equal(0, world.entityGroup.entityList.Count);
            Assert.False(entity.HasComponent(typeof(Position)));
            Assert.NotNull(manager.defaultWorld);
        }

        [Fact]
        public void EntityFindsItsComponentsByType()
        {
            EcsWorld world = EcsWorldManager.Ins.CreateWorld();
            var position = GenericPooledComponent<Position>.New(world);
            var velocity = GenericPooledComponent<Velocity>.New(world);
            EcsEntity entity = world.CreateEntity(new List<EcsComponent> { position, velocity });

            Assert.Equal(1u, entity.id);
            // Ids are counted per world: in a fresh one the first entity is 1, and components
            // follow ComponentStartID in the order New made them, 1 and 2 past it.
            Assert.Equal(EcsIdGenerator.ComponentStartID + 1, position.id);
            Assert.Equal(EcsIdGenerator.ComponentStartID + 2, velocity.id);
            // Joining an entity writes the entity's id into each of its components.
            Assert.Equal(entity.id, velocity.entityId);
            Assert.Same(velocity, entity.GetComponent<Velocity>());
            Assert.Same(position, entity.GetComponent(typeof(Position)));
            Assert.False(entity.HasComponent(typeof(Frozen)));
            Assert.Same(entity, world.entityGroup.GetEntity(1));

            var made = new EcsEntity();
            // The factory delegate supplies the entity object; the world still gives it the next
            // id, 2, and attaches the components.
            Assert.Same(made, world.CreateEntity(new List<EcsComponent> { GenericPooledComponent<Frozen>.New(world) }, () => made));
            Assert.Equal(2u, made.id);
            Assert.True(made.HasComponent(typeof(Frozen)));
            EcsWorldManager.Ins.DestroyWorld(world);
        }

        [Fact]
        public void RemovedComponentGoesBackToItsPool()
        {
            // The default world persists, so each test here destroys the entity it made.
            EcsWorld world = EcsWorldManager.Ins.defaultWorld;
            var position = GenericPooledComponent<Position>.New(world);
            EcsEntity entity = world.CreateEntity(new List<EcsComponent> { position });
            position.x = 5;

            world.RemoveComponentFromEntity(entity, position);
            Assert.Null(entity.GetComponent<Position>());
            Assert.Null(world.componentGroup.GetComponent(position.id));
            // Removal returns the component to its pool, where Reset puts x back from 5 to 0.
            Assert.Same(position, GenericPooledComponent<Position>.New(world));
            Assert.Equal(0, position.x);
            world.DestroyEntity(entity, null);
        }

        [Fact]
        public void DisabledComponentComesBackWhenEnabled()
        {
            EcsWorld world = EcsWorldManager.Ins.defaultWorld;
            var velocity = GenericPooledComponent<Velocity>.New(world);
            EcsEntity entity = world.CreateEntity(new List<EcsComponent> { velocity });

            world.DisableComponentFromEntity(entity, new List<EcsComponent> { velocity });
            Assert.False(entity.HasComponent(typeof(Velocity)));
            // A disabled component leaves the entity but stays registered in the world by id.
            Assert.Same(velocity, world.componentGroup.GetComponent(velocity.id));

            world.EnableComponentFromEntity(entity, new List<EcsComponent> { velocity });
            // Enabling attaches that same object again.
            Assert.Same(velocity, entity.GetComponent<Velocity>());
            world.DestroyEntity(entity, null);
        }

        [Fact]
        public void DestroyedEntityIsReusedOrCollected()
        {
            EcsWorld world = EcsWorldManager.Ins.defaultWorld;
            var position = GenericPooledComponent<Position>.New(world);
            EcsEntity entity = world.CreateEntity(new List<EcsComponent> { position });
            entity.IsPause = true;
            uint id = entity.id;

            world.DestroyEntity(entity, null);
            Assert.Null(world.entityGroup.GetEntity(id));
            Assert.Null(world.componentGroup.GetComponent(position.id));
            Assert.Same(position, GenericPooledComponent<Position>.New(world));

            EcsEntity reused = world.CreateEntity(new List<EcsComponent>());
            // The destroyed entity object is pooled: the next CreateEntity gives it back with a
            // new id, unpaused and without components.
            Assert.Same(entity, reused);
            Assert.NotEqual(id, reused.id);
            Assert.False(reused.IsPause);
            Assert.False(reused.HasComponent(typeof(Position)));

            EcsEntity collected = null;
            // With a callback, the entity goes to the callback instead of the pool, so the next
            // CreateEntity makes a different object.
            world.DestroyEntity(reused, e => collected = e);
            Assert.Same(reused, collected);
            EcsEntity other = world.CreateEntity(new List<EcsComponent>());
            Assert.NotSame(reused, other);
            world.DestroyEntity(other, null);
        }

        [Fact]
        public void BoundInstanceIdFindsItsEntity()
        {
            EcsWorld world = EcsWorldManager.Ins.defaultWorld;
            EcsEntity entity = world.CreateEntity(new List<EcsComponent>());
            // Binds instance id 42 to the entity so it can be found by that number;
            // UnBindUnityObject removes the link.
            world.entityGroup.BindUnityObject(42, entity.id);
            Assert.Same(entity, world.entityGroup.GetEntityByUnityInstanceId(42));

            world.entityGroup.UnBindUnityObject(42);
            Assert.Null(world.entityGroup.GetEntityByUnityInstanceId(42));
            world.DestroyEntity(entity, null);
        }
    }
}
