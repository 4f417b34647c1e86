/*
 * Runs a small simulation in which one system moves entities by their velocity and the positions
 * are printed after every frame. MoveSystem registers its filter while the world builds systems
 * from this assembly. On each Update, it adds velocity times deltaTime to position for every
 * entity in that filter that holds both components. Systems must exist before entities are made,
 * Start comes before the first frame, and OnDestroy ends the run.
 */
using System;
using System.Collections.Generic;
using Nap.NapECS;

namespace Nap.NapECS.Example
{
    public class Position : EcsComponent
    {
        public float x;
        public float y;
    }

    public class Velocity : EcsComponent
    {
        public float x;
        public float y;
    }

    /// <summary>
    /// Enable = true is what lets CreateSystems build this type; the system tests expect a bare
    /// attribute, or none at all, to be skipped.
    /// </summary>
    [EcsSystem(Enable = true)]
    public class MoveSystem : EcsSystem
    {
        private EcsFilter _filter;

        public override void CreateFilters(EcsWorld world)
        {
            // Update reads _filter, so CreateFilters has to run first, which the world does while
            // it creates its systems.
            _filter = new EcsFilter().Include<Position, Velocity>();
            world.AddFilter(_filter);
        }

        public override void Update(float deltaTime)
        {
            _filter.ForEach<Position, Velocity>((p, v) =>
            {
                p.x += v.x * deltaTime;
                p.y += v.y * deltaTime;
            });
        }

        /// <summary>
        /// The world calls every phase on each system; MoveSystem only acts in Update.
        /// </summary>
        public override void Start() { }
        public override void LateUpdate(float deltaTime) { }
        public override void LateUpdateAgain(float deltaTime) { }
        public override void PostLateUpdate(float deltaTime) { }
        public override void FixedUpdate(float deltaTime) { }
        public override void FixedUpdateAgain(float deltaTime) { }
        public override void WaitForFixedUpdate() { }
        public override void OnDestroy() { }
    }

    /// <summary>
    /// Does the engine's part: makes the systems, creates entities and drives three frames.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            EcsWorld world = EcsWorldManager.Ins.defaultWorld;
            world.CreateSystems(typeof(Program).Assembly.GetTypes());

            var entities = new List<EcsEntity>();
            for (int i = 1; i <= 3; i++)
            {
                var velocity = GenericPooledComponent<Velocity>.New(world);
                // Entity i moves by (i, -i) each frame; with deltaTime 1, entity 3 moves 3 on x
                // and -3 on y per frame.
                velocity.x = i;
                velocity.y = -i;
                entities.Add(world.CreateEntity(new List<EcsComponent> { GenericPooledComponent<Position>.New(world), velocity }));
            }

            world.Start();
            for (int frame = 1; frame <= 3; frame++)
            {
                world.Update(1f);
                world.LateUpdate(1f);
                world.PostLateUpdate(1f);
                world.FixedUpdate(1f);
                world.WaitForFixedUpdate();
                foreach (EcsEntity entity in entities)
                {
                    Position position = entity.GetComponent<Position>();
                    // The system tests expect two Update calls to leave frameCount at 2, so this
                    // line prints frames 1, 2 and 3.
                    Console.WriteLine("frame " + world.frameCount + ": entity " + entity.id + " at (" + position.x + ", " + position.y + ")");
                }
            }
            world.OnDestroy();
        }
    }
}
