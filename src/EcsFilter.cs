using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
    /// <summary>
    /// Tracks entities that match the include, exclude and wait type lists, with per-type component
    /// lists for ForEach and Query.
    /// </summary>
    public class EcsFilter
    {
        /// <summary>
        /// The add and remove notifications pass the EcsEntity, but the three ready stages below
        /// pass only its uint id. Delegate fields start as null, so invoking one needs a null check
        /// until a handler is attached.
        /// </summary>
        public Action<EcsEntity> OnAddEntityAction;
        public Action<EcsEntity> OnPostAddEntityAction;
        public Action<EcsEntity> OnRemoveEntityAction;
        public Action<uint>      OnEntityReadyPreAction;
        public Action<uint>      OnEntityReadyAction;
        public Action<uint>      OnEntityReadyPostAction;

        /// <summary>
        /// Keyed by uint entity id, the same id space the ready sets and Query overloads use.
        /// </summary>
        protected DictionaryList<uint, EcsEntity> entityList;
        /// <summary>
        /// Per entity id, a set of components. Being a HashSet, adding the same component twice
        /// leaves a single entry.
        /// </summary>
        protected Dictionary<uint, HashSet<EcsComponent>> asyncComponentSet;
        /// <summary>
        /// Both maps are keyed by the component's runtime Type, so a subclass and its base type are
        /// separate keys.
        /// </summary>
        protected Dictionary<Type, List<EcsComponent>> componentDict;
        protected Dictionary<Type, List<EcsComponent>> componentDictForEach;
        /// <summary>
        /// An id counts at most once here, however many times it is added.
        /// </summary>
        protected HashSet<uint> readyEntitySet;

        protected bool isDirty;
        
        protected EcsWorld worldRef;
        
        /// <summary>
        /// List&lt;Type&gt; does not reject duplicates, so the same type can be listed twice or
        /// appear in more than one of these lists.
        /// </summary>
        protected List<Type> includeTypeList;
        protected List<Type> excludeTypeList;
        protected List<Type> waitTypeList;

        public string DebugName;

        public void AddEntityToFilter(EcsEntity entity)
        {
        }

        public void RemoveEntityFromFilter(EcsEntity entity)
        {
        }

        internal void ClearEntityReadySet()
        {
        }

        internal HashSet<uint> GetEntityReadySetCopy()
        {
            return null;
        }

        public void Destroy()
        {
        }

        public bool IsCompatible(EcsEntity entity)
        {
            return default(bool);
        }

        public bool Contains(EcsEntity entity)
        {
            return default(bool);
        }

        /// <summary>
        /// Include overloads stop at eight type arguments, Exclude at four and WaitReady at two.
        /// Using more types needs a new overload.
        /// </summary>
        public EcsFilter Include<Inc1>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5, Inc6>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5, Inc6, Inc7>() 
        {
            return null;
        }

        public EcsFilter Include<Inc1, Inc2, Inc3, Inc4, Inc5, Inc6, Inc7, Inc8>()
        {
            return null;
        }

        public EcsFilter Exclude<Exc1>() 
        {
            return null;
        }

        public EcsFilter Exclude<Exc1, Exc2>() 
        {
            return null;
        }

        public EcsFilter Exclude<Exc1, Exc2, Exc3>() 
        {
            return null;
        }

        public EcsFilter Exclude<Exc1, Exc2, Exc3, Exc4>() 
        {
            return null;
        }

        public EcsFilter WaitReady<W1>() 
        {
            return null;
        }

        public EcsFilter WaitReady<W1, W2>() 
        {
            return null;
        }

        /// <summary>
        /// ForEach goes up to eight component types. Each is constrained to EcsComponent, so a
        /// non-component type argument fails at compile time.
        /// </summary>
        public void ForEach<T1>(Action<T1> callback) 
            where T1 : EcsComponent
        {
        }

        public void ForEach<T1, T2>(Action<T1, T2> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
        {
        }


        public void ForEach<T1, T2, T3>(Action<T1, T2, T3> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
        {
        }

        public void ForEach<T1, T2, T3, T4>(Action<T1, T2, T3, T4> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
        {
        }

        public void ForEach<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
            where T5 : EcsComponent
        {
        }

        public void ForEach<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> callback)
            where T1 : EcsComponent
            where T2 : EcsComponent
            where T3 : EcsComponent
            where T4 : EcsComponent
            where T5 : EcsComponent
            where T6 : EcsComponent
        {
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
        }

        /// <summary>
        /// Query comes in pairs, one taking the EcsEntity and one its uint id, for one to six
        /// component types. C# requires every out parameter to be assigned before the method
        /// returns.
        /// </summary>
        public void Query<T1>(EcsEntity entity, out T1 component1) where T1 : EcsComponent
        {
            component1 = null;
        }

        public void Query<T1>(uint entityId, out T1 component1) where T1 : EcsComponent
        {
            component1 = null;
        }

        public void Query<T1, T2>(EcsEntity entity, out T1 component1, out T2 component2) 
            where T1 : EcsComponent 
            where T2 : EcsComponent
        {
            component1 = null;
            component2 = null;
        }

        public void Query<T1, T2>(uint entityId, out T1 component1, out T2 component2) 
            where T1 : EcsComponent 
            where T2 : EcsComponent
        {
            component1 = null;
            component2 = null;
        }

        public void Query<T1, T2, T3>(EcsEntity entity, out T1 component1, out T2 component2, out T3 component3) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
        }

        public void Query<T1, T2, T3>(uint entityId, out T1 component1, out T2 component2, out T3 component3) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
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
        }

        public void Query<T1, T2, T3, T4>(uint entityId, out T1 component1, out T2 component2, out T3 component3, out T4 component4) 
            where T1 : EcsComponent 
            where T2 : EcsComponent 
            where T3 : EcsComponent 
            where T4 : EcsComponent
        {
            component1 = null;
            component2 = null;
            component3 = null;
            component4 = null;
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
        }

        public void Query<T1, T2, T3, T4, T5>(uint entityId, out T1 component1, out T2 component2, out T3 component3, out T4 component4, out T5 component5) 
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
        }

        public void Query<T1, T2, T3, T4, T5, T6>(uint entityId, out T1 component1, out T2 component2, out T3 component3, out T4 component4, out T5 component5, out T6 component6) 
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
        }

        private bool IsEntityPaused(uint entityId)
        {
            return default(bool);
        }

        protected List<EcsComponent> InitEmptyComponentDict(Type t)
        {
            return null;
        }

        /// <summary>
        /// With params, a call with no types passes an empty array, not null.
        /// </summary>
        protected void AddIncludeType(params Type[] types)
        {
        }

        protected void AddExcludeType(params Type[] types)
        {
        }

        protected void AddWaitType(params Type[] types)
        {
        }

        protected void UpdateCache()
        {
        }

        private void AddToAsyncDict(uint entityId, EcsComponent component)
        {
        }

        private void RemoveFromAsyncDict(uint entityId, EcsComponent component)
        {
        }

        private void OnComponentPreReady(EcsComponent component)
        {
        }

        private void OnComponentReady(EcsComponent component)
        {
        }

        private void OnComponentPostReady(EcsComponent component)
        {
        }
    }
}
