/*
 * Registry of a world's components by id. It also holds the generator that hands out component ids
 * and a map from Unity instance ids to component ids, which is filled through EcsComponent's bind
 * methods.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS {
    /// <summary>
    /// 组件组类
    /// 实现Ecs-Component概念中的 Component 组容器机制
    /// </summary>
    public class EcsComponentGroup : IDisposable {

        public DictionaryList<uint, EcsComponent> componentList;
        public EcsIdGenerator componentIdGenerator;
        private Dictionary<int, uint> _unityInstanceIdToComponentIdDict;

        public EcsComponentGroup() {
            componentList = new DictionaryList<uint, EcsComponent>();
            componentIdGenerator = new EcsIdGenerator(EcsIdGenerator.ComponentStartID);
            _unityInstanceIdToComponentIdDict = new Dictionary<int, uint>();
        }

        public void BindUnityObject(int unityInstanceId, uint componentId) {
            _unityInstanceIdToComponentIdDict[unityInstanceId] = componentId;
        }

        public void UnBindUnityObject(int unityInstanceId) {
            _unityInstanceIdToComponentIdDict.Remove(unityInstanceId);
        }

        public EcsComponent GetComponent(uint id) {
            // Scans the list in insertion order and returns the first component with a matching
            // id, or null when none is registered.
            return componentList.Find(component => component.id == id);
        }

        public bool Contain(uint id) {
            return componentList.Contains(id);
        }

        public void Add(EcsComponent component) {
            // Registers under the component's current id, so Init must have assigned that id
            // first.
            componentList.Add(component.id, component);
        }

        public void Remove(uint componentId) {
            if (componentList.Contains(componentId)) {
                componentList.Remove(componentId);
            }
        }

        public void Remove(EcsComponent component) {
            Remove(component.id);
        }

        public void Destroy() {
            Dispose();
        }

        public void Dispose() {
            // Clears the registered components only; the Unity instance bindings and the id
            // generator are left as they are.
            componentList.Clear();
        }
    }
}
