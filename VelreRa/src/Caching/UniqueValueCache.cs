/*
 * Keeps a set of distinct values under CacheBase, with add, membership test, removal and a Clear
 * override that empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Caching
{
    public class UniqueValueCache<TValueType> : CacheBase
    {
        private readonly ISet<TValueType> _data;

        public UniqueValueCache(ICacheManager cacheManager, IEqualityComparer<TValueType> equalityComparer = null)
            : base(cacheManager)
        {
            // A null comparer falls back to the type's default equality, so duplicates are judged
            // by Equals and GetHashCode.
            _data = new HashSet<TValueType>(equalityComparer ?? EqualityComparer<TValueType>.Default);
        }

        /// <summary>
        /// Adding a value already present leaves the set unchanged.
        /// </summary>
        public void Add(TValueType value)
        {
            _data.Add(value);
        }

        public bool Contains(TValueType value)
        {
            return _data.Contains(value);
        }

        public void Remove(TValueType value)
        {
            _data.Remove(value);
        }

        public override void Clear()
        {
            _data.Clear();
        }
    }
}
