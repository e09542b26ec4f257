/*
 * Holds key-value pairs in a private dictionary under CacheBase, passing lookups, writes, removal
 * and enumeration straight through; Clear overrides the base member so the cache can be emptied
 * through that type.
 */
using System.Collections.Generic;

namespace VelreRa.Caching
{
    public class KeyValueCache<TKeyType, TValueType> : CacheBase, IEnumerable<KeyValuePair<TKeyType, TValueType>>
    {
        private readonly Dictionary<TKeyType, TValueType> _data;

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, unlike TryGetValue; assigning adds
        /// the key or overwrites its current value.
        /// </summary>
        public TValueType this[TKeyType key]
        {
            get { return _data[key]; }
            set { _data[key] = value; }
        }

        public KeyValueCache(ICacheManager cacheManager)
            : base(cacheManager)
        {
            _data = new Dictionary<TKeyType, TValueType>();
        }

        /// <summary>
        /// The comparer decides key equality, e.g. StringComparer.OrdinalIgnoreCase makes "A" and
        /// "a" one entry.
        /// </summary>
        public KeyValueCache(ICacheManager cacheManager, IEqualityComparer<TKeyType> keyComparer)
            : base(cacheManager)
        {
            _data = new Dictionary<TKeyType, TValueType>(keyComparer);
        }

        public bool TryGetValue(TKeyType key, out TValueType value)
        {
            return _data.TryGetValue(key, out value);
        }

        public bool ContainsKey(TKeyType key)
        {
            return _data.ContainsKey(key);
        }

        /// <summary>
        /// Removing an absent key does nothing and reports nothing.
        /// </summary>
        public void Remove(TKeyType key)
        {
            _data.Remove(key);
        }

        public int Count
        {
            get { return _data.Count; }
        }

        public override void Clear()
        {
            _data.Clear();
        }

        /// <summary>
        /// Changing the cache while enumerating makes the dictionary enumerator throw.
        /// </summary>
        public IEnumerator<KeyValuePair<TKeyType, TValueType>> GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
