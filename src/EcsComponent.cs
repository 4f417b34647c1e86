/*
 * Base for pooled components. Init assigns an id from the world's component id generator,
 * remembers the world and a store callback, resets state and then runs the OnPostInit hook.
 * Destroy resets state, hands the component back through the store callback and only then runs
 * OnDestroy. Entities call AddToEntity and RemoveFromEntity, which forward to the OnAdd and
 * OnRemove hooks. The Unity binding methods register this component's id with the world's
 * component group, so they need Init to have run first.
 */
using System;

namespace Nap.NapECS {
    /// <summary>
    /// Ecs组件基类
    /// 实现Ecs-Component概念中的 Component 抽象
    /// </summary>
    public abstract class EcsComponent:IResetable {

        /// <summary>
        /// 组件ID
        /// </summary>
        public uint id { get; protected set; }

        /// <summary>
        /// 实体ID
        /// </summary>
        public uint entityId { get; set; }

        /// <summary>
        /// 是否准备完成
        /// </summary>
        public bool IsReady { get { return _isReady; } }

        public bool IsAsync { get { return _isAsync; } }

        /// <summary>
        /// 准备完成时委托 委托不推荐重写 先调用的可以先覆盖
        /// </summary>
        public Action<EcsComponent> OnPreReady;

        /// <summary>
        /// 准备完成时委托 委托不推荐重写 先调用的可以先覆盖
        /// </summary>
        public Action<EcsComponent> OnReady;

        /// <summary>
        /// 准备完成时委托 委托不推荐重写 先调用的可以先覆盖
        /// </summary>
        public Action<EcsComponent> OnPostReady;

        /// <summary>
        /// 异步的标识
        /// </summary>
        protected bool _isAsync;

        /// <summary>
        /// 是否处于准备完成的状态
        /// </summary>
        protected bool _isReady;

        /// <summary>
        /// 是否有效  是否有效通常在业务层被设置
        /// </summary>
        protected bool _isValid;

        /// <summary>
        /// 在自己被添加进Component马上会被初始化的参数
        /// </summary>
        private EcsWorld _refWorld;

        /// <summary>
        /// Set by Init and called by Destroy to return this component to the store that created it,
        /// such as the pool in GenericPooledComponent.
        /// </summary>
        private Action<EcsComponent> _storeHandler;

        /// <summary>
        /// 是否有效
        /// </summary>
        /// <returns></returns>
        public bool IsValid() {
            return _isValid;
        }

        public void SetValid(bool flag) {
            _isValid = flag;
        }

        public void BindUnityObject(int unityInstanceId) {
            _refWorld.componentGroup.BindUnityObject(unityInstanceId, id);
        }

        public void UnBindUnityObject(int unityInstanceId) {
            _refWorld.componentGroup.UnBindUnityObject(unityInstanceId);
        }

        /// <summary>
        /// Clears validity and readiness and sets entityId back to EMPTY_ENTITY_ID (0), while the
        /// async flag is left unchanged; overrides should call this base version so these fields
        /// are still cleared.
        /// </summary>
        public virtual void Reset() {
            _isValid = false;
            _isReady = false;
            entityId = EcsEntity.EMPTY_ENTITY_ID;
        }

        public void SetIsReady(bool isReady) {
            _isReady = isReady;
        }


        internal void Init(EcsWorld world, Action<EcsComponent> storeHandler) {
            _refWorld = world;
            // The id is drawn from the generator on every Init, including when a pooled component
            // is reused.
            id = world.componentGroup.componentIdGenerator.GetId();
            _storeHandler = storeHandler;
            Reset();
            OnPostInit();
        }

        internal void Destroy() {
            Reset();
            // OnDestroy runs after the component is back in its store, so overrides see the reset
            // fields.
            _storeHandler(this);
            OnDestroy();
        }

        internal void AddToEntity(EcsEntity entity) {
            OnAdd(entity);
        }

        internal void RemoveFromEntity(EcsEntity entity) {
            OnRemove(entity);
        }

        protected virtual void OnPostInit() {
        }

        protected virtual void OnDestroy() {
        }

        protected virtual void OnAdd(EcsEntity entity) {
        }

        protected virtual void OnRemove(EcsEntity entity) {
        }

        /// <summary>
        /// 设置是否异步
        /// 外部系统往往要知道这个而判断
        /// </summary>
        /// <param name="isAsync"></param>
        protected void SetIsAsync(bool isAsync) {
            _isAsync = isAsync;
        }
    }
}
