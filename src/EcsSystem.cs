/*
 * Base for systems: CreateFilters is an optional hook with an empty default, while each subclass
 * must implement every per-frame stage and OnDestroy, which EcsSystemGroup calls in its own order.
 */
namespace Nap.NapECS
{
    public abstract class EcsSystem
    {
        public virtual void CreateFilters(EcsWorld world)
        {
        }

        public abstract void Start();
        public abstract void Update(float deltaTime);
        public abstract void LateUpdate(float deltaTime);
        public abstract void LateUpdateAgain(float deltaTime);
        public abstract void PostLateUpdate(float deltaTime);
        public abstract void FixedUpdate(float deltaTime);
        public abstract void FixedUpdateAgain(float deltaTime);
        public abstract void WaitForFixedUpdate();
        public abstract void OnDestroy();
    }
}
