using System;

namespace Nap.NapECS
{
    /// <summary>
    /// Systems are stored keyed by Type. As an IDisposable, the group can be scoped with a using
    /// statement.
    /// </summary>
    public class EcsSystemGroup : IDisposable
    {
        public DictionaryList<Type, EcsSystem> systemList;

        public EcsSystemGroup()
        {
            systemList = new DictionaryList<Type, EcsSystem>();
        }

        public void AddSystem(EcsSystem system)
        {
        }

        public void Start()
        {
        }

        public void Update(float deltaTime)
        {
        }

        public void LateUpdate(float deltaTime)
        {
        }

        public void PostLateUpdate(float deltaTime)
        {
        }

        public void FixedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// Takes no deltaTime, like the matching abstract method on EcsSystem.
        /// </summary>
        public void WaitForFixedUpdate()
        {
        }

        public void Destroy()
        {
        }

        public void Dispose()
        {
        }
    }
}
