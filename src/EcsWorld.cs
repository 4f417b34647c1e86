using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
	public class EcsWorld
	{
		public void CreateSystems(IEnumerable<Type> types)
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

		public void WaitForFixedUpdate()
		{
		}

		public void OnDestroy()
		{
		}

		public void AddSystem(EcsSystem system)
		{
		}

		public void AddFilter(EcsFilter filter)
		{
		}

		public void RemoveFilter(EcsFilter fitler)
		{
		}

		public EcsEntity CreateEntity(List<EcsComponent> componentList)
		{
			return null;
		}

		/// <summary>
		/// Overload taking a creator delegate that returns the EcsEntity instance; the other
		/// overload takes only the component list.
		/// </summary>
		public EcsEntity CreateEntity(List<EcsComponent> componentList, Func<EcsEntity> creator)
		{
			return null;
		}

		public void AddComponentsToEntity(EcsEntity entity, List<EcsComponent> componentList)
		{
		}

		/// <summary>
		/// refreshFilter defaults to true, so callers that omit it get the filter-refresh path.
		/// </summary>
		public void AddComponentToEntity(EcsEntity entity, EcsComponent component, bool refreshFilter = true)
		{
		}

		public void RemoveComponentFromEntity(EcsEntity entity, EcsComponent component)
		{
		}

		public void DisableComponentFromEntity(EcsEntity entity, List<EcsComponent> components)
		{
		}

		public void EnableComponentFromEntity(EcsEntity entity, List<EcsComponent> components)
		{
		}

		/// <summary>
		/// The collector delegate receives an EcsEntity, so callers can act on the destroyed
		/// entity.
		/// </summary>
		public void DestroyEntity(EcsEntity entity, Action<EcsEntity> collector)
		{
		}

		public T GetSystem<T>(EcsWorld world) where T : EcsSystem
		{
			return null;
		}

		/// <summary>
		/// Unsigned frame counter; incrementing past uint.MaxValue wraps to zero in an unchecked
		/// context.
		/// </summary>
		public uint frameCount;

		public EcsEntityGroup entityGroup;

		public EcsComponentGroup componentGroup;

		public EcsFilterGroup filterGroup;

		public EcsSystemGroup systemGroup;

		private ObjectPool<EcsEntity> _entityPool;
	}
}
