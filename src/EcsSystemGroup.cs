/*
 * Runs a set of systems stage by stage, calling one method on every system in the order that
 * systemList enumerates them.
 */
using System;

namespace Nap.NapECS
{
    public class EcsSystemGroup : IDisposable
    {
        /// <summary>
        /// Keyed by each system's runtime type.
        /// </summary>
        public DictionaryList<Type, EcsSystem> systemList;

        public EcsSystemGroup()
        {
            systemList = new DictionaryList<Type, EcsSystem>();
        }

        public void AddSystem(EcsSystem system)
        {
            systemList.Add(system.GetType(), system);
        }

        public void Start()
        {
            foreach (EcsSystem system in systemList)
            {
                system.Start();
            }
        }

        public void Update(float deltaTime)
        {
            foreach (EcsSystem system in systemList)
            {
                system.Update(deltaTime);
            }
        }

        public void LateUpdate(float deltaTime)
        {
            // All systems finish LateUpdate before any of them runs LateUpdateAgain, so the second
            // pass sees every system's first-pass results.
            foreach (EcsSystem system in systemList)
            {
                system.LateUpdate(deltaTime);
            }
            foreach (EcsSystem system in systemList)
            {
                system.LateUpdateAgain(deltaTime);
            }
        }

        public void PostLateUpdate(float deltaTime)
        {
            foreach (EcsSystem system in systemList)
            {
                system.PostLateUpdate(deltaTime);
            }
        }

        public void FixedUpdate(float deltaTime)
        {
            // Same two-pass order as LateUpdate: every FixedUpdate runs before any
            // FixedUpdateAgain.
            foreach (EcsSystem system in systemList)
            {
                system.FixedUpdate(deltaTime);
            }
            foreach (EcsSystem system in systemList)
            {
                system.FixedUpdateAgain(deltaTime);
            }
        }

        public void WaitForFixedUpdate()
        {
            foreach (EcsSystem system in systemList)
            {
                system.WaitForFixedUpdate();
            }
        }

        public void Destroy()
        {
            Dispose();
        }

        /// <summary>
        /// Calls OnDestroy on each system before the list is cleared; Destroy is an alias.
        /// </summary>
        public void Dispose()
        {
            foreach (EcsSystem system in systemList)
            {
                system.OnDestroy();
            }
            systemList.Clear();
        }
    }
}
