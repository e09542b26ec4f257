/*
 * Turns the two-level keyed set into a cache by registering itself with the cache manager once the
 * base constructor has run; comparers, null by default, are passed to the base as given.
 */
using System.Collections.Generic;
using System.Collections;
using VelreRa.Collection;

namespace VelreRa.Caching
{
    public class TwoLevelKeyedSetCache<TKey1, TKey2, TItem> : TwoLevelKeyedSet<TKey1, TKey2, TItem>, ICache
    {
        public TwoLevelKeyedSetCache(ICacheManager cacheManager, IEqualityComparer<TKey1> comparer1 = null,
            IEqualityComparer<TKey2> comparer2 = null)
            : base(comparer1, comparer2)
        {
            cacheManager.Register(this);
        }
    }
}
