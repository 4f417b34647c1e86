/*
 * Keeps values both in a list, which holds insertion order for enumeration, Count and Find, and in
 * a dictionary for lookup by key. Add, Remove and Clear update both stores together so they
 * describe the same set of values.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS {
    /// <summary>
    /// 通用字典列表类
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class DictionaryList<TKey, TValue> {

        /// <summary>
        /// Holds values in the order they were added; Count, Find, the value overload of Contains
        /// and enumeration all read from here.
        /// </summary>
        private List<TValue> _list;
        private Dictionary<TKey, TValue> _dict;

        public DictionaryList() {
            _list = new List<TValue>();
            _dict = new Dictionary<TKey, TValue>();
        }

        public void Clear() {
            _list.Clear();
            _dict.Clear();
        }

        public void Add(TKey key, TValue value) {
            _list.Add(value);
            _dict[key] = value;
        }

        public void Remove(TKey key) {
            TValue value;
            if (_dict.TryGetValue(key, out value)) {
                // List.Remove drops the first element equal to the value, so the value found
                // through the key is the one taken out of the list.
                _list.Remove(value);
                _dict.Remove(key);
            }
        }

        public bool Contains(TKey key) {
            return _dict.ContainsKey(key);
        }

        public bool Contains(TValue value) {
            return _list.Contains(value);
        }

        public int Count {
            get { return _list.Count; }
        }

        public bool TryGetValue(TKey key, out TValue value) {
            return _dict.TryGetValue(key, out value);
        }

        public TValue Find(Predicate<TValue> match) {
            return _list.Find(match);
        }

        /// <summary>
        /// Returns the list's struct enumerator, so foreach over this class walks values in
        /// insertion order without boxing.
        /// </summary>
        public List<TValue>.Enumerator GetEnumerator() {
            return _list.GetEnumerator();
        }
    }
}
