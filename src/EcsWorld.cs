/*
 * Holds one world's entities, components, filters and systems, and keeps filter membership in step
 * with each entity's components. Systems are built by reflection from types with an enabled
 * EcsSystemAttribute and added in RunAfter order. Each system then creates its filters, which
 * AddFilter fills with entities that already exist. Destroying an entity takes it out of filters,
 * destroys its components and returns it to a pool unless a collector takes it, while lifecycle
 * calls go to the system group.
 */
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
			List<EcsSystem> systems = new List<EcsSystem>();
			foreach (Type type in types)
			{
				EcsSystemAttribute attribute = GetSystemAttribute(type);
				// Types without the attribute get null here and are skipped, as are abstract types
				// and those not deriving from EcsSystem.
				if (!type.IsAbstract && typeof(EcsSystem).IsAssignableFrom(type) && attribute != null && attribute.Enable)
				{
					systems.Add((EcsSystem)Activator.CreateInstance(type));
				}
			}
			// Each call removes at least systems[0] from the list, so the loop ends.
			while (systems.Count > 0)
			{
				AddSystemAfterRunAfter(systems[0], systems);
			}
		}

		public void Start()
		{
			systemGroup.Start();
		}

		public void Update(float deltaTime)
		{
			frameCount++;
			systemGroup.Update(deltaTime);
		}

		public void LateUpdate(float deltaTime)
		{
			systemGroup.LateUpdate(deltaTime);
		}

		public void PostLateUpdate(float deltaTime)
		{
			systemGroup.PostLateUpdate(deltaTime);
		}

		public void FixedUpdate(float deltaTime)
		{
			systemGroup.FixedUpdate(deltaTime);
		}

		public void WaitForFixedUpdate()
		{
			systemGroup.WaitForFixedUpdate();
		}

		public void OnDestroy()
		{
			systemGroup.Destroy();
			// The entities are copied first because DestroyEntity removes each one from
			// entityGroup during the loop, and the null collector sends every entity back to the
			// pool.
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
			system.CreateFilters(this);
			systemGroup.AddSystem(system);
		}

		public void AddFilter(EcsFilter filter)
		{
			filter.Init(this);
			filterGroup.filterList.Add(filter);
			// A filter added after entities exist starts out holding every compatible entity.
			foreach (EcsEntity entity in entityGroup.entityList)
			{
				if (filter.IsCompatible(entity))
				{
					filter.AddEntityToFilter(entity);
				}
			}
		}

		public void RemoveFilter(EcsFilter filter)
		{
			filterGroup.filterList.Remove(filter);
			filter.Destroy();
		}

		public EcsEntity CreateEntity(List<EcsComponent> componentList)
		{
			return CreateEntity(componentList, _entityPool.Spawn);
		}

		public EcsEntity CreateEntity(List<EcsComponent> componentList, Func<EcsEntity> creator)
		{
			EcsEntity entity = creator().Init(this);
			AddComponentsToEntity(entity, componentList);
			return entity;
		}

		public void AddComponentsToEntity(EcsEntity entity, List<EcsComponent> componentList)
		{
			// Components are added without a refresh each, and filters are then refreshed once for
			// the whole batch.
			foreach (EcsComponent component in componentList)
			{
				AddComponentToEntity(entity, component, false);
			}
			filterGroup.Refresh(entity);
		}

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
			// Filters are refreshed before component.Destroy, with the component already detached
			// from the entity.
			entity.OnRemoveComponent(component);
			componentGroup.Remove(component);
			filterGroup.Refresh(entity);
			component.Destroy();
		}

		public void DisableComponentFromEntity(EcsEntity entity, List<EcsComponent> components)
		{
			// Only the entity's own list changes, and the components stay in componentGroup
			// undestroyed, so EnableComponentFromEntity can attach them again.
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

		public void DestroyEntity(EcsEntity entity, Action<EcsEntity> collector)
		{
			foreach (EcsFilter filter in filterGroup.filterList)
			{
				if (filter.Contains(entity))
				{
					filter.RemoveEntityFromFilter(entity);
				}
			}
			// The loop runs over a copy of the ids, so changes OnRemoveComponent makes to the
			// entity's list cannot disturb it.
			foreach (uint componentId in new List<uint>(entity.componentIdList))
			{
				EcsComponent component = componentGroup.GetComponent(componentId);
				entity.OnRemoveComponent(component);
				componentGroup.Remove(component);
				component.Destroy();
			}
			entityGroup.RemoveEntity(entity);
			entity.OnDestroy();
			// With no collector, the entity goes back to the pool that CreateEntity spawns from.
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
			EcsSystem system;
			if (systemGroup.systemList.TryGetValue(typeof(T), out system))
			{
				return (T)system;
			}
			return null;
		}

		private static EcsSystemAttribute GetSystemAttribute(Type type)
		{
			return (EcsSystemAttribute)Attribute.GetCustomAttribute(type, typeof(EcsSystemAttribute));
		}

		/// <summary>
		/// Takes the system out of the pending list and adds it, after the pending system that its
		/// RunAfter names.
		/// </summary>
		private void AddSystemAfterRunAfter(EcsSystem system, List<EcsSystem> pending)
		{
			// Removing the system before the search makes a cycle end. If A runs after B and B
			// after A, A is removed, B is found and removed, and A is no longer pending, so B is
			// added and then A.
			pending.Remove(system);
			Type runAfter = GetSystemAttribute(system.GetType()).RunAfter;
			// A RunAfter that is null or names a system already added matches nothing, so this
			// system is added at once.
			EcsSystem before = pending.Find(other => other.GetType() == runAfter);
			if (before != null)
			{
				AddSystemAfterRunAfter(before, pending);
			}
			AddSystem(system);
		}

		public uint frameCount;

		public EcsEntityGroup entityGroup;

		public EcsComponentGroup componentGroup;

		public EcsFilterGroup filterGroup;

		public EcsSystemGroup systemGroup;

		private ObjectPool<EcsEntity> _entityPool;
	}
}
