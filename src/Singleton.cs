/*
 * Lazy per-type singleton that registers its instance with SingletonManager under the type's short
 * name when the instance is first created.
 */
namespace Nap.NapECS {
    /// <summary>
    /// 通用单例类(同时会被添加进SingletonManager 的生命周期计时运作)
    /// </summary>
    public class Singleton<T> where T : new () {

        private static T _instance;

        public static T Ins {
            get {
                if (_instance == null) {
                    _instance = new T();
                    SingletonManager.AddSingletonInstance(_instance, typeof(T).Name);
                }
                return _instance;
            }
        }

        /// <summary>
        /// 谨慎使用
        /// </summary>
        public static void Destroy() {
            SingletonManager.RemoveSingletonInstance(typeof(T).Name);
            // The next read of Ins builds and registers a new instance; names in
            // SingletonManager's protected set stay registered after this call.
            _instance = default(T);
        }
    }
}
