/*
 * Tracks the entities whose components match include and exclude type rules, and lets systems
 * iterate over or query their components. A filter group calls AddEntityToFilter and
 * RemoveEntityFromFilter as entities change. Those calls keep, for each included type, a component
 * list in step with the order in which entities were added, and they mark a snapshot dirty.
 * ForEach rebuilds the snapshot only when it is dirty and walks it by index, showing only entities
 * that are in readyEntitySet and not paused. An entity holding an async, not-yet-ready component
 * of a WaitReady type stays out of readyEntitySet until component ready events report that every
 * component it waits for is ready.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
    public class EcsFilter
    {
        /// <summary>
        /// Add and remove callbacks fire after the filter's lists and ready set are already
        /// updated, so handlers see the entity's new membership.
        /// </summary>
        public Action<EcsEntity> OnAddEntityAction;
        public Action<EcsEntity> OnPostAddEntityAction;
        public Action<EcsEntity> OnRemoveEntityAction;
        /// <summary>
        /// Ready callbacks get only the entity id and fire when a component event arrives while
        /// every awaited component of that entity is ready; OnEntityReadyPostAction runs before the
        /// entity becomes visible to ForEach.
        /// </summary>
        public Action<uint>      OnEntityReadyPreAction;
        public Action<uint>      OnEntityReadyAction;
        public Action<uint>      OnEntityReadyPostAction;

        /// <summary>
        /// Members keyed by entity id; its enumeration order must match the order of the per-type
        /// component lists, because removal finds the list index by walking it.
        /// </summary>
        protected DictionaryList<uint, EcsEntity> entityList;
        /// <summary>
        /// Per entity, the awaited components still subscribed to; a key exists only while its set
        /// is non-empty, so a present key means the entity is still waiting.
        /// </summary>
        protected Dictionary<uint, HashSet<EcsComponent>> asyncComponentSet;
        /// <summary>
        /// One list per included type, with one component per member at the same index: with
        /// include A and B and entities 5 then 9, both lists hold the component of 5 at index 0 and
        /// the component of 9 at index 1.
        /// </summary>
        protected Dictionary<Type, List<EcsComponent>> componentDict;
        /// <summary>
        /// Snapshot copies of componentDict read by ForEach; a rebuild replaces them with new
        /// lists, so a loop already running keeps the lists it fetched.
        /// </summary>
        protected Dictionary<Type, List<EcsComponent>> componentDictForEach;
        /// <summary>
        /// Ids that ForEach may show: members added without waiting, and members whose wait has
        /// finished.
        /// </summary>
        protected HashSet<uint> readyEntitySet;

        /// <summary>
        /// Set on each membership change so that the next ForEach copies the lists again.
        /// </summary>
        protected bool isDirty;
        
        /// <summary>
        /// Used by the id-based Query overloads and by the pause check; set by Init.
        /// </summary>
        protected EcsWorld worldRef;
        
        protected List<Type> includeTypeList;
        protected List<Type> excludeTypeList;
        /// <summary>
        /// Types whose async components delay readiness; they need not be included, and a type the
        /// entity lacks is ignored.
        /// </summary>
        protected List<Type> waitTypeList;

        public string DebugName;

        public EcsFilter()
        {
            entityList = new DictionaryList<uint, EcsEntity>();
            asyncComponentSet = new Dictionary<uint, HashSet<EcsComponent>>();
            componentDict = new Dictionary<Type, List<EcsComponent>>();
            componentDictForEach = new Dictionary<Type, List<EcsComponent>>();
            readyEntitySet = new HashSet<uint>();
            includeTypeList = new List<Type>();
            excludeTypeList = new List<Type>();
            waitTypeList = new List<Type>();
        }

        /// <summary>
        /// Must run before an id Query, or before a ForEach that meets a ready entity, since both
        /// dereference worldRef.
        /// </summary>
        internal void Init(EcsWorld world)
        {
            worldRef = world;
        }

        /// <summary>
        /// Expects a compatible entity that is not yet a member, which EcsFilterGroup.Refresh
        /// checks before calling.
        /// </summary>
        public void AddEntityToFilter(EcsEntity entity)
        {
            entityList.Add(entity.id, entity);
            // Appending to every list in the same call keeps the lists parallel to entityList.
            foreach (KeyValuePair<Type, List<EcsComponent>> pair in componentDict)
            {
                pair.Value.Add(entity.GetComponent(pair.Key));
            }
            // Only async components that are not yet ready are awaited, and each is subscribed to
            // once.
            foreach (Type type in waitTypeList)
            {
                EcsComponent component = entity.GetComponent(type);
                if (component != null && component.IsAsync && !component.IsReady)
                {
                    AddToAsyncDict(entity.id, component);
                }
            }
            // With no awaited component the entity is visible to ForEach at once.
            if (!asyncComponentSet.ContainsKey(entity.id))
            {
                readyEntitySet.Add(entity.id);
            }
            isDirty = true;
            if (OnAddEntityAction != null)
            {
                OnAddEntityAction(entity);
            }
            if (OnPostAddEntityAction != null)
            {
                OnPostAddEntityAction(entity);
            }
        }

        /// <summary>
        /// Precondition: the entity is a member, so the index found is its position in entityList
        /// and therefore in each component list.
        /// </summary>
        public void RemoveEntityFromFilter(EcsEntity entity)
        {
            // Walks the members before removal to find the slot, so the third member gives index
            // 2, which is then removed from every per-type list to keep the lists parallel.
            int index = 0;
            foreach (EcsEntity member in entityList)
            {
                if (member == entity)
                {
                    break;
                }
                index++;
            }
            entityList.Remove(entity.id);
            foreach (List<EcsComponent> components in componentDict.Values)
            {
                components.RemoveAt(index);
            }
            // Unhooks its pending component events so that a later ready event cannot put the
            // removed id back into readyEntitySet.
            StopWaiting(entity.id);
            // Removing the id from the ready set also hides the entity from a ForEach that is
            // still walking an older snapshot.
            readyEntitySet.Remove(entity.id);
            isDirty = true;
            if (OnRemoveEntityAction != null)
            {
                OnRemoveEntityAction(entity);
            }
        }

        /// <summary>
        /// After clearing, existing members become visible again only if they are re-added or their
        /// wait finishes, since only those paths fill the set.
        /// </summary>
        internal void ClearEntityReadySet()
        {
            readyEntitySet.Clear();
        }

        /// <summary>
        /// Returns a copy so callers can keep or change it without touching the filter's own set.
        /// </summary>
        internal HashSet<uint> GetEntityReadySetCopy()
        {
            return new HashSet<uint>(readyEntitySet);
        }

        /// <summary>
        /// Empties membership but keeps the include, exclude and wait types and the component list
        /// keys, so the filter can be filled again.
        /// </summary>
        public void Destroy()
        {
            // Iterates a copy of the keys because StopWaiting removes entries from
            // asyncComponentSet.
            foreach (uint entityId in new List<uint>(asyncComponentSet.Keys))
            {
                StopWaiting(entityId);
            }
            entityList.Clear();
            foreach (List<EcsComponent> components in componentDict.Values)
            {
                components.Clear();
            }
            // The snapshot is dropped and isDirty is set, so a later ForEach rebuilds it from the
            // emptied lists.
            componentDictForEach.Clear();
            readyEntitySet.Clear();
            isDirty = true;
        }

        /// <summary>
        /// True when every include type is present and no exclude type is; with both lists empty,
        /// any entity is compatible.
        /// </summary>
        public bool IsCompatible(EcsEntity entity)
        {
            foreach (Type type in includeTypeList)
            {
                if (!entity.HasComponent(type))
                {
                    return false;
                }
            }
            foreach (Type type in excludeTypeList)
            {
                if (entity.HasComponent(type))
                {
                    return false;
                }
            }
            return true;
        }

        public bool Contains(EcsEntity entity)
        {
            // Null-safe, so the id Query overloads can pass a failed lookup straight through.
            return entity != null && entityList.Contains(entity.id);
        }

        /// <summary>
        /// Each builder adds types to a rule list and returns the filter for chaining; include
        /// types must be set before entities are added, because a new per-type list starts empty
        /// and would not line up with existing members.
        /// </summary>
        public EcsFilter Include<Inc1>() 
        {
            AddIncludeType(typeof(Inc1));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2>() 
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3>() 
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2), typeof(Inc3));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4>() 
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2), typeof(Inc3), typeof(Inc4));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5>() 
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2), typeof(Inc3), typeof(Inc4), typeof(Inc5));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5, Inc6>() 
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2), typeof(Inc3), typeof(Inc4), typeof(Inc5), typeof(Inc6));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5, Inc6, Inc7>() 
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2), typeof(Inc3), typeof(Inc4), typeof(Inc5), typeof(Inc6), typeof(Inc7));
            return this;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5, Inc6, Inc7, Inc8>()
        {
            AddIncludeType(typeof(Inc1), typeof(Inc2), typeof(Inc3), typeof(Inc4), typeof(Inc5), typeof(Inc6), typeof(Inc7), typeof(Inc8));
            return this;
        }

        /// <summary>
        /// Excluded types only affect IsCompatible and get no component list.
        /// </summary>
        public EcsFilter Exclude<Exc1>() 
        {
            AddExcludeType(typeof(Exc1));
            return this;
        }

        public EcsFilter Exclude<Exc1, Exc2>() 
        {
            AddExcludeType(typeof(Exc1), typeof(Exc2));
            return this;
        }

        public EcsFilter Exclude<Exc1, Exc2, Exc3>() 
        {
            AddExcludeType(typeof(Exc1), typeof(Exc2), typeof(Exc3));
            return this;
        }

        public EcsFilter Exclude<Exc1, Exc2, Exc3, Exc4>() 
        {
            AddExcludeType(typeof(Exc1), typeof(Exc2), typeof(Exc3), typeof(Exc4));
            return this;
        }

        /// <summary>
        /// Awaited types keep an entity out of ForEach until its async components of those types
        /// are ready; membership and Query are not affected.
        /// </summary>
        public EcsFilter WaitReady<W1>() 
        {
            AddWaitType(typeof(W1));
            return this;
        }

        public EcsFilter WaitReady<W1, W2>() 
        {
            AddWaitType(typeof(W1), typeof(W2));
            return this;
        }

        /// <summary>
        /// Each ForEach walks the snapshot by index and passes the components at that index, which
        /// belong to one entity because the lists are parallel; every type argument must be an
        /// included type, because the lookup uses the dictionary indexer.
        /// </summary>
        public void ForEach<T1>(Action<T1> callback) 
            where T1 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1));
            for (int i = 0; i < lists[0].Count; i++)
            {
                // Visibility is checked against live state, so an entity removed or paused during
                // the loop is skipped even though the snapshot still holds it; an entity added
                // during the loop is not in this snapshot.
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i]);
                }
            }
        }

        /// <summary>
        /// Casts by position: the T2 argument comes from the list of typeof(T2) at the same index
        /// as the T1 argument.
        /// </summary>
        public void ForEach<T1, T2>(Action<T1, T2> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i]);
                }
            }
        }


        public void ForEach<T1, T2, T3>(Action<T1, T2, T3> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2), typeof(T3));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i], (T3)lists[2][i]);
                }
            }
        }

        public void ForEach<T1, T2, T3, T4>(Action<T1, T2, T3, T4> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2), typeof(T3), typeof(T4));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i], (T3)lists[2][i], (T4)lists[3][i]);
                }
            }
        }

        public void ForEach<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
            where T5 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i], (T3)lists[2][i], (T4)lists[3][i], (T5)lists[4][i]);
                }
            }
        }

        public void ForEach<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
            where T5 : EcsComponent
            where T6 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i], (T3)lists[2][i], (T4)lists[3][i], (T5)lists[4][i], (T6)lists[5][i]);
                }
            }
        }

        public void ForEach<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
            where T5 : EcsComponent
            where T6 : EcsComponent
            where T7 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i], (T3)lists[2][i], (T4)lists[3][i], (T5)lists[4][i], (T6)lists[5][i], (T7)lists[6][i]);
                }
            }
        }

        public void ForEach<T1, T2, T3, T4, T5, T6, T7, T8>(Action<T1, T2, T3, T4, T5, T6, T7, T8> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
            where T5 : EcsComponent
            where T6 : EcsComponent
            where T7 : EcsComponent
            where T8 : EcsComponent
        {
            List<EcsComponent>[] lists = GetForEachLists(typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8));
            for (int i = 0; i < lists[0].Count; i++)
            {
                if (IsVisible(lists[0][i].entityId))
                {
                    callback((T1)lists[0][i], (T2)lists[1][i], (T3)lists[2][i], (T4)lists[3][i], (T5)lists[4][i], (T6)lists[5][i], (T7)lists[6][i], (T8)lists[7][i]);
                }
            }
        }

        /// <summary>
        /// Returns components only for members, whatever their readiness or pause state; for a
        /// non-member every output stays null.
        /// </summary>
        public void Query<T1>(EcsEntity entity, out T1 component1) where T1 : EcsComponent
        {
            component1 = null;
            if (Contains(entity))
            {
                component1 = entity.GetComponent<T1>();
            }
        }

        /// <summary>
        /// Resolves the id through the world; if the lookup yields null, Contains is false and the
        /// output stays null.
        /// </summary>
        public void Query<T1>(uint entityId, out T1 component1) where T1 : EcsComponent
        {
            Query(worldRef.entityGroup.GetEntity(entityId), out component1);
        }

        public void Query<T1, T2>(EcsEntity entity, out T1 component1, out T2 component2) 
            where T1 : EcsComponent 
            where T2 : EcsComponent
        {
            component1 = null;
            component2 = null;
            if (Contains(entity))
            {
                // Any component type may be requested here, not only the included ones.
                component1 = entity.GetComponent<T1>();
                component2 = entity.GetComponent<T2>();
            }
        }

        public void Query<T1, T2>(uint entityId, out T1 component1, out T2 component2) 
            where T1 : EcsComponent 
            where T2 : EcsComponent
        {
            Query(worldRef.entityGroup.GetEntity(entityId), out component1, out component2);
        }

        public void Query<T1, T2, T3>(EcsEntity entity, out T1 component1, out T2 component2, out T3 component3) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
            if (Contains(entity))
            {
                component1 = entity.GetComponent<T1>();
                component2 = entity.GetComponent<T2>();
                component3 = entity.GetComponent<T3>();
            }
        }

        public void Query<T1, T2, T3>(uint entityId, out T1 component1, out T2 component2, out T3 component3) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent
        {
            Query(worldRef.entityGroup.GetEntity(entityId), out component1, out component2, out component3);
        }

        public void Query<T1, T2, T3, T4>(EcsEntity entity, out T1 component1, out T2 component2, out T3 component3, out T4 component4) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
            component4 = null;
            if (Contains(entity))
            {
                component1 = entity.GetComponent<T1>();
                component2 = entity.GetComponent<T2>();
                component3 = entity.GetComponent<T3>();
                component4 = entity.GetComponent<T4>();
            }
        }

        public void Query<T1, T2, T3, T4>(uint entityId, out T1 component1, out T2 component2, out T3 component3, out T4 component4) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent
        {
            Query(worldRef.entityGroup.GetEntity(entityId), out component1, out component2, out component3, out component4);
        }

        public void Query<T1, T2, T3, T4, T5>(EcsEntity entity, out T1 component1, out T2 component2, out T3 component3, out T4 component4, out T5 component5) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent 
            where T5 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
            component4 = null;
            component5 = null;
            if (Contains(entity))
            {
                component1 = entity.GetComponent<T1>();
                component2 = entity.GetComponent<T2>();
                component3 = entity.GetComponent<T3>();
                component4 = entity.GetComponent<T4>();
                component5 = entity.GetComponent<T5>();
            }
        }

        public void Query<T1, T2, T3, T4, T5>(uint entityId, out T1 component1, out T2 component2, out T3 component3, out T4 component4, out T5 component5) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent
            where T5 : EcsComponent
        {
            Query(worldRef.entityGroup.GetEntity(entityId), out component1, out component2, out component3, out component4, out component5);
        }

        public void Query<T1, T2, T3, T4, T5, T6>(EcsEntity entity, out T1 component1, out T2 component2, out T3 component3, out T4 component4, out T5 component5, out T6 component6) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent 
            where T5 : EcsComponent 
            where T6 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
            component4 = null;
            component5 = null;
            component6 = null;
            if (Contains(entity))
            {
                component1 = entity.GetComponent<T1>();
                component2 = entity.GetComponent<T2>();
                component3 = entity.GetComponent<T3>();
                component4 = entity.GetComponent<T4>();
                component5 = entity.GetComponent<T5>();
                component6 = entity.GetComponent<T6>();
            }
        }

        public void Query<T1, T2, T3, T4, T5, T6>(uint entityId, out T1 component1, out T2 component2, out T3 component3, out T4 component4, out T5 component5, out T6 component6) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent
            where T5 : EcsComponent
            where T6 : EcsComponent
        {
            Query(worldRef.entityGroup.GetEntity(entityId), out component1, out component2, out component3, out component4, out component5, out component6);
        }

        /// <summary>
        /// An id that the world cannot resolve counts as not paused.
        /// </summary>
        private bool IsEntityPaused(uint entityId)
        {
            EcsEntity entity = worldRef.entityGroup.GetEntity(entityId);
            return entity != null && entity.IsPause;
        }

        /// <summary>
        /// An entity that is in the filter, not paused and waits for no component.
        /// </summary>
        private bool IsVisible(uint entityId)
        {
            // Short-circuits, so the world lookup runs only for ids that are ready.
            return readyEntitySet.Contains(entityId) && !IsEntityPaused(entityId);
        }

        /// <summary>
        /// Rebuilds the snapshot only when membership has changed since the last rebuild, so
        /// repeated ForEach calls reuse the same lists.
        /// </summary>
        private List<EcsComponent>[] GetForEachLists(params Type[] types)
        {
            if (isDirty)
            {
                UpdateCache();
            }
            List<EcsComponent>[] lists = new List<EcsComponent>[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                lists[i] = componentDictForEach[types[i]];
            }
            return lists;
        }

        /// <summary>
        /// Including a type twice keeps its existing list instead of replacing it.
        /// </summary>
        protected List<EcsComponent> InitEmptyComponentDict(Type t)
        {
            List<EcsComponent> components;
            if (!componentDict.TryGetValue(t, out components))
            {
                components = new List<EcsComponent>();
                componentDict[t] = components;
            }
            return components;
        }

        protected void AddIncludeType(params Type[] types)
        {
            includeTypeList.AddRange(types);
            foreach (Type t in types)
            {
                InitEmptyComponentDict(t);
            }
        }

        protected void AddExcludeType(params Type[] types)
        {
            excludeTypeList.AddRange(types);
        }

        protected void AddWaitType(params Type[] types)
        {
            waitTypeList.AddRange(types);
        }

        /// <summary>
        /// Copies every list, so a ForEach that is running keeps the lists it started with.
        /// </summary>
        protected void UpdateCache()
        {
            foreach (KeyValuePair<Type, List<EcsComponent>> pair in componentDict)
            {
                // Keys are overwritten, not cleared, so a type stays present once it has been
                // copied.
                componentDictForEach[pair.Key] = new List<EcsComponent>(pair.Value);
            }
            // Cleared only here, after every list has been copied.
            isDirty = false;
        }

        /// <summary>
        /// HashSet.Add returns false for a duplicate, so the event handlers are attached at most
        /// once per component.
        /// </summary>
        private void AddToAsyncDict(uint entityId, EcsComponent component)
        {
            HashSet<EcsComponent> components;
            if (!asyncComponentSet.TryGetValue(entityId, out components))
            {
                components = new HashSet<EcsComponent>();
                asyncComponentSet[entityId] = components;
            }
            if (components.Add(component))
            {
                component.OnPreReady += OnComponentPreReady;
                component.OnReady += OnComponentReady;
                component.OnPostReady += OnComponentPostReady;
            }
        }

        private void RemoveFromAsyncDict(uint entityId, EcsComponent component)
        {
            // Unsubscribing before the set lookup detaches the handlers even when the entity has
            // no entry.
            component.OnPreReady -= OnComponentPreReady;
            component.OnReady -= OnComponentReady;
            component.OnPostReady -= OnComponentPostReady;
            HashSet<EcsComponent> components;
            // Dropping an empty set keeps the rule that a present key means the entity is still
            // waiting.
            if (asyncComponentSet.TryGetValue(entityId, out components) && components.Remove(component) && components.Count == 0)
            {
                asyncComponentSet.Remove(entityId);
            }
        }

        /// <summary>
        /// Takes the entity out of asyncComponentSet, unhooking every component it waits for.
        /// </summary>
        private void StopWaiting(uint entityId)
        {
            HashSet<EcsComponent> components;
            if (asyncComponentSet.TryGetValue(entityId, out components))
            {
                // A copy is needed because RemoveFromAsyncDict removes from this set while it is
                // being enumerated.
                foreach (EcsComponent component in new List<EcsComponent>(components))
                {
                    RemoveFromAsyncDict(entityId, component);
                }
            }
        }

        /// <summary>
        /// True when the entity waits and every component it waits for is ready.
        /// </summary>
        private bool IsWaitOver(uint entityId)
        {
            HashSet<EcsComponent> components;
            if (!asyncComponentSet.TryGetValue(entityId, out components))
            {
                // No entry means the entity is not waiting, including one whose wait has already
                // ended, so late events do nothing.
                return false;
            }
            foreach (EcsComponent component in components)
            {
                if (!component.IsReady)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Take an entity that waits for A and B: events from A while B is not ready do nothing,
        /// and the entity callbacks fire only for events that arrive while both report IsReady.
        /// </summary>
        private void OnComponentPreReady(EcsComponent component)
        {
            if (IsWaitOver(component.entityId) && OnEntityReadyPreAction != null)
            {
                OnEntityReadyPreAction(component.entityId);
            }
        }

        private void OnComponentReady(EcsComponent component)
        {
            if (IsWaitOver(component.entityId) && OnEntityReadyAction != null)
            {
                OnEntityReadyAction(component.entityId);
            }
        }

        /// <summary>
        /// Only this last stage ends the wait and makes the entity visible; the pre and ready
        /// stages only notify.
        /// </summary>
        private void OnComponentPostReady(EcsComponent component)
        {
            uint entityId = component.entityId;
            if (!IsWaitOver(entityId))
            {
                return;
            }
            if (OnEntityReadyPostAction != null)
            {
                OnEntityReadyPostAction(entityId);
            }
            // Unhooking happens after the callback and the id enters readyEntitySet last, so
            // OnEntityReadyPostAction runs while ForEach still skips the entity.
            StopWaiting(entityId);
            readyEntitySet.Add(entityId);
        }
    }
}
