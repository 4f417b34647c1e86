/*
 * Static pool of components kept per type: each closed generic type has its own pool, built lazily
 * with initBufferSize for both size arguments.
 */
using UnityEngine;

namespace Nap.NapECS {
    /// <summary>
    /// 泛型对象池的组件
    /// 这个类实现了组件的对象池化机制 保证了组件的高频使用节省内存的创建销毁
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GenericPooledComponent<T> where T : EcsComponent, new() {

        public const int initBufferSize = 16;

        private static ObjectPool<T> s_Pool;

        public static T New(EcsWorld world) {
            if (s_Pool == null) {
                s_Pool = new ObjectPool<T>(initBufferSize, initBufferSize, null, null);
            }

            var component = s_Pool.Spawn();
            // Init passes StoreHandler, so a later Destroy recycles the component into this same
            // pool.
            component.Init(world, StoreHandler);
            return component;
        }

        public static T New() {
            if (s_Pool == null) {
                s_Pool = new ObjectPool<T>(initBufferSize, initBufferSize, null, null);
            }

            // Returned without Init, so the component has no world or store callback until Init
            // runs.
            return s_Pool.Spawn();
        }

        private static void StoreHandler(EcsComponent obj) {
            s_Pool.Recycle((T)obj);
        }
    }
}
