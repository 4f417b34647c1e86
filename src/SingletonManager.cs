/*
 * Name-keyed registry of singleton objects. Singleton adds and removes entries here, and the names
 * in the fixed set cannot be removed.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS {
    public static class SingletonManager {
        /// <summary>
        /// Keys are short type names without a namespace, so two types that share a name share one
        /// entry, and adding again replaces the stored object.
        /// </summary>
        private static Dictionary<string, object> _singletons = new Dictionary<string, object>();
        private static HashSet<string> _staticSingletons = new HashSet<string>()
        {
               "InterfaceProvider",
               "BridgeServiceDispatcher"
        };

        public static void AddSingletonInstance(object singleton, string typeName) {
            _singletons[typeName] = singleton;
        }

        public static void RemoveSingletonInstance(string typeName) {
            if (!_staticSingletons.Contains(typeName)) {
                _singletons.Remove(typeName);
            }
        }

        public static void RemoveSingletonInstance(object singleton) {
            // Removal goes by name, so whatever entry is registered under that name is removed,
            // not only this object.
            string typeName = singleton.GetType().Name;
            if (!_staticSingletons.Contains(typeName)) {
                _singletons.Remove(typeName);
            }
        }

        public static object GetSingletonInstance(string typeName) {
            object singleton;
            if (_singletons.TryGetValue(typeName, out singleton)) {
                return singleton;
            }

            return null;
        }
    }
}
