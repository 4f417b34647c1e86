using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
	public class EcsWorld
	{
		public EcsWorld()
		{
			entityGroup = new EcsEntityGroup();
			componentGroup = new EcsComponentGroup();
			filterGroup = new EcsFilterGroup();
			systemGroup = new EcsSystemGroup();
			_entityPool = new ObjectPool<EcsEntity>(16, 0, null, null);
		}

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
			systemGroup.Destroy();
			List<EcsEntity> entities = new List<EcsEntity>();
			foreach (EcsEntity entity in entityGroup.entityList)
			{
				entities.Add(entity);
			}
			foreach (EcsEntity entity in entities)
			{
				DestroyEntity(entity, null);
			}
			entityGroup.Destroy();
			componentGroup.Destroy();
			filterGroup.Destroy();
		}

		public void AddSystem(EcsSystem system)
		{
		}

		public void AddFilter(EcsFilter filter)
		{
			filter.Init(this);
			filterGroup.filterList.Add(filter);
			foreach (EcsEntity entity in entityGroup.entityList)
			{
				if (filter.IsCompatible(entity))
				{
					filter.AddEntityToFilter(entity);
				}
			}
		}

		public void RemoveFilter(EcsFilter fitler)
		{
			filterGroup.filterList.Remove(fitler);
			fitler.Destroy();
		}

		public EcsEntity CreateEntity(List<EcsComponent> componentList)
		{
			return CreateEntity(componentList, _entityPool.Spawn);
		}

		/// <summary>
		/// Overload taking a creator delegate that returns the EcsEntity instance; the other
		/// overload takes only the component list.
		/// </summary>
		public EcsEntity CreateEntity(List<EcsComponent> componentList, Func<EcsEntity> creator)
		{
			EcsEntity entity = creator().Init(this);
			AddComponentsToEntity(entity, componentList);
			return entity;
		}

		public void AddComponentsToEntity(EcsEntity entity, List<EcsComponent> componentList)
		{
			foreach (EcsComponent component in componentList)
			{
				AddComponentToEntity(entity, component, false);
			}
			filterGroup.Refresh(entity);
		}

		/// <summary>
		/// refreshFilter defaults to true, so callers that omit it get the filter-refresh path.
		/// </summary>
		public void AddComponentToEntity(EcsEntity entity, EcsComponent component, bool refreshFilter = true)
		{
			component.entityId = entity.id;
			componentGroup.Add(component);
			entity.OnAddComponent(component);
			if (refreshFilter)
			{
				filterGroup.Refresh(entity);
			}
		}

		public void RemoveComponentFromEntity(EcsEntity entity, EcsComponent component)
		{
			entity.OnRemoveComponent(component);
			componentGroup.Remove(component);
			filterGroup.Refresh(entity);
			component.Destroy();
		}

		public void DisableComponentFromEntity(EcsEntity entity, List<EcsComponent> components)
		{
			foreach (EcsComponent component in components)
			{
				entity.OnRemoveComponent(component);
			}
			filterGroup.Refresh(entity);
		}

		public void EnableComponentFromEntity(EcsEntity entity, List<EcsComponent> components)
		{
			foreach (EcsComponent component in components)
			{
				entity.OnAddComponent(component);
			}
			filterGroup.Refresh(entity);
		}

		/// <summary>
		/// The collector delegate receives an EcsEntity, so callers can act on the destroyed
		/// entity.
		/// </summary>
		public void DestroyEntity(EcsEntity entity, Action<EcsEntity> collector)
		{
			foreach (EcsFilter filter in filterGroup.filterList)
			{
				if (filter.Contains(entity))
				{
					filter.RemoveEntityFromFilter(entity);
				}
			}
			foreach (uint componentId in new List<uint>(entity.componentIdList))
			{
				EcsComponent component = componentGroup.GetComponent(componentId);
				entity.OnRemoveComponent(component);
				componentGroup.Remove(component);
				component.Destroy();
			}
			entityGroup.RemoveEntity(entity);
			entity.OnDestroy();
			if (collector != null)
			{
				collector(entity);
			}
			else
			{
				_entityPool.Recycle(entity);
			}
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
