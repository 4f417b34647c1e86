/*
 * Holds one instance per type. The static constructor builds it with Activator and sets it up with
 * its Create method before any static member is first used.
 */
using System;

namespace Nap.NapECS {
    /// <summary>
    /// 用来继承通用单例泛型
    /// </summary>
    public class SingletonDisposable<T> where T:IDisposable, ICreatable {

        private static T _instance;

        public static T Ins { get{ return _instance; } }

        /// <summary>
        /// 静态构造 因为带判断 保证唯一创建
        /// </summary>
        static SingletonDisposable() {
            if (_instance == null) {
                _instance = Activator.CreateInstance<T>();
                _instance.Create();
            }
        }

        public static T Create() {
            return _instance;
        }

        public static T GetInstance() {
            return _instance;
        }

        /// <summary>
        /// The static constructor does not run again, so after this call Ins, Create and
        /// GetInstance return default.
        /// </summary>
        public static void CleanInstance() {
            _instance.Dispose();
            _instance = default(T);
        }
    }
}
