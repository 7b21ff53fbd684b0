/*
 * Gives the non-generic System.Collections.Specialized.OrderedDictionary a typed dictionary
 * interface: each typed member forwards to the base class and casts keys and values on the way
 * out, so insertion order and positional access come from the base. Keys and Values build a new
 * list on each call, so changing that list does not change the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DrateNo.Utility
{
    /// <summary>
    /// Typed dictionary that keeps its keys in insertion order; the positional and untyped members
    /// come from System.Collections.Specialized.OrderedDictionary.
    /// Part of DRATENO
    /// </summary>
    [Serializable]
    public class OrderedDictionary<TKey, TValue> : System.Collections.Specialized.OrderedDictionary, IOrderedDictionary<TKey, TValue>
    {
        public new TValue this[int index]
        {
            get => (TValue)base[index];
            set => base[index] = value;
        }

        public TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException here, while the inherited object indexer
            // returns null for one. Setting a missing key appends it at the end.
            get => ContainsKey(key) ? (TValue)base[key] : throw new KeyNotFoundException();
            set => base[key] = value;
        }

        public new ICollection<TKey> Keys => base.Keys.Cast<TKey>().ToList();

        public new ICollection<TValue> Values => base.Values.Cast<TValue>().ToList();

        public int Add(TKey key, TValue value)
        {
            base.Add(key, value);
            // The base appends the entry, so its position is the last index: adding to three
            // entries returns 3. A duplicate key makes the base Add throw before this line.
            return Count - 1;
        }

        void IDictionary<TKey, TValue>.Add(TKey key, TValue value) => Add(key, value);

        public void Insert(int index, TKey key, TValue value) => base.Insert(index, key, value);

        public bool ContainsKey(TKey key) => base.Contains(key);

        public bool Remove(TKey key)
        {
            // The base Remove returns nothing, so presence is checked first to give a result.
            if (!ContainsKey(key))
            {
                return false;
            }
            base.Remove(key);
            return true;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            bool found = ContainsKey(key);
            value = found ? (TValue)base[key] : default(TValue);
            return found;
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        /// <summary>
        /// The value must match as well as the key, compared with the default equality comparer of
        /// TValue.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => this.ToList().CopyTo(array, arrayIndex);

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            // Walks the base entries in insertion order and casts each one; an entry whose key or
            // value is not a TKey or TValue throws InvalidCastException.
            foreach (DictionaryEntry entry in (IDictionary)this)
            {
                yield return new KeyValuePair<TKey, TValue>((TKey)entry.Key, (TValue)entry.Value);
            }
        }
    }
}
