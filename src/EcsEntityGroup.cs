/*
 * Registry of a world's entities keyed by id. It also holds the generator that issues entity ids
 * and a map from Unity instance ids to entity ids. Entities add themselves during Init.
 * GetEntityByUnityInstanceId goes from an instance id to an entity id, and from there to the
 * entity.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS {
    /// <summary>
    /// 实体组类
    /// 实现Ecs-Component概念中的 Entity 组容器机制
    /// </summary>
    public class EcsEntityGroup : IDisposable {

        public DictionaryList<uint, EcsEntity> entityList;
        public EcsIdGenerator entityIdGenerator;
        private Dictionary<int, uint> _unityInstanceIdToEntityIdDict;

        public EcsEntityGroup() {
            entityList = new DictionaryList<uint, EcsEntity>();
            entityIdGenerator = new EcsIdGenerator(EcsIdGenerator.EntityStartID);
            _unityInstanceIdToEntityIdDict = new Dictionary<int, uint>();
        }

        public void Destroy() {
            Dispose();
        }

        public void Dispose() {
            // The id generator is not touched here, so it keeps its state across a clear.
            entityList.Clear();
            _unityInstanceIdToEntityIdDict.Clear();
        }

        public void AddEntity(EcsEntity entity) {
            entityList.Add(entity.id, entity);
        }

        public void RemoveEntity(EcsEntity entity) {
            // Unity instance bindings that point at this entity's id are kept.
            entityList.Remove(entity.id);
        }

        public bool Contains(EcsEntity entity) {
            return entityList.Contains(entity.id);
        }

        public EcsEntity GetEntity(uint entityId) {
            EcsEntity entity;
            if (entityList.TryGetValue(entityId, out entity)) {
                return entity;
            }

            return null;
        }

        public void BindUnityObject(int unityInstanceId, uint entityId) {
            _unityInstanceIdToEntityIdDict[unityInstanceId] = entityId;
        }

        public void UnBindUnityObject(int unityInstanceId) {
            _unityInstanceIdToEntityIdDict.Remove(unityInstanceId);
        }

        public EcsEntity GetEntityByUnityInstanceId(int unityInstanceId) {
            uint entityId;
            if (_unityInstanceIdToEntityIdDict.TryGetValue(unityInstanceId, out entityId)) {
                // A binding whose entity was removed yields null here, because GetEntity finds no
                // entry for that id.
                return GetEntity(entityId);
            }

            return null;
        }
    }
}
