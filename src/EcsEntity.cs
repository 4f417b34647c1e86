/*
 * Entity that owns no component objects itself. It records the ids of attached components and maps
 * each component's exact runtime type to its id, then resolves components through the world's
 * component group on lookup. Init draws an id and registers the entity with the world's entity
 * group. OnAddComponent and OnRemoveComponent keep both records in step and fire the component's
 * add and remove hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nap.NapECS {
    /// <summary>
    /// Ecs实体类
    /// 实现Ecs-Component概念中的 Entity 实体抽象
    /// </summary>
    public class EcsEntity : IResetable {
        [SerializeField]
        public bool editorFoldout = false;

        public static uint EMPTY_ENTITY_ID = 0;
        private uint _id;
        private bool _isPause;
        private bool _isPreload;

        private List<uint> _componentIdList;
        private Dictionary<Type, uint> _typeToComponentIdDict;
        private EcsWorld _refWorld;

        public EcsEntity() {
            _componentIdList = new List<uint>();
            _typeToComponentIdDict = new Dictionary<Type, uint>();
        }

        /// <summary>
        /// 实体ID
        /// </summary>
        public uint entityID { get { return id; } }

        /// <summary>
        /// ID
        /// </summary>
        public uint id { get { return _id; } }

        /// <summary>
        /// 是否暂停
        /// </summary>
        public bool IsPause { get { return _isPause; } set { _isPause = value; } }

        /// <summary>
        /// 是否预加载
        /// </summary>
        public bool IsPreload { get { return _isPreload; } set { _isPreload = value; } }

        public List<uint> componentIdList { get { return _componentIdList; } }
       

        internal EcsEntity Init(EcsWorld ecsWorld) {
            _refWorld = ecsWorld;
            _id = _refWorld.entityGroup.entityIdGenerator.GetId();
            _refWorld.entityGroup.AddEntity(this);
            return this;
        }

        /// <summary>
        /// Clears the flags and component records but keeps the id and the world reference.
        /// </summary>
        public void Reset() {
            _isPause = false;
            _isPreload = false;
            _componentIdList.Clear();
            _typeToComponentIdDict.Clear();
        }

        public T GetComponent<T>() where T : EcsComponent {
            uint componentId;
            // Lookup is by exact type: asking for a base class returns null even when a derived
            // component is attached. Null is also returned when the component group no longer
            // holds the recorded id.
            if (_typeToComponentIdDict.TryGetValue(typeof(T), out componentId)) {
                return (T)_refWorld.componentGroup.GetComponent(componentId);
            }

            return null;
        }

        public EcsComponent GetComponent(Type componentType) {
            uint componentId;
            if (_typeToComponentIdDict.TryGetValue(componentType, out componentId)) {
                return _refWorld.componentGroup.GetComponent(componentId);
            }

            return null;
        }

        public bool HasComponent(Type componentType) {
            return _typeToComponentIdDict.ContainsKey(componentType);
        }

        internal void OnAddComponent(EcsComponent component) {
            // Dictionary.Add throws if a component of the same concrete type is already attached,
            // so an entity holds at most one component per type.
            _typeToComponentIdDict.Add(component.GetType(), component.id);
            _componentIdList.Add(component.id);
            component.AddToEntity(this);
        }

        internal void OnRemoveComponent(EcsComponent component) {
            _typeToComponentIdDict.Remove(component.GetType());
            // Only the entity's records change here; the component stays registered in the
            // component group.
            _componentIdList.Remove(component.id);
            component.RemoveFromEntity(this);
        }

        internal void OnDestroy() {
        }
    }
}
