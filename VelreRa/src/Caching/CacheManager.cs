/*
 * Tracks every registered cache so that one Clear call empties them all, and holds scoped cache
 * objects looked up by a pair of types: a scope type and the cache's own type. KeyedSetCache
 * registers itself with the manager passed to its constructor, so the manager's Clear also empties
 * it.
 */
using System;
using System.Collections.Generic;
using VelreRa.Collection;

namespace VelreRa.Caching
{
    public class CacheManager : ICacheManager
    {
        private readonly TwoLevelKeyValueCache<Type, Type, object> _scopedCaches;
        internal readonly IList<ICache> RegisteredCaches = new List<ICache>();

        public CacheManager()
        {
            _scopedCaches = new TwoLevelKeyValueCache<Type, Type, object>(this);
        }

        public void Register(ICache cache)
        {
            // There is no duplicate check, so registering one cache twice makes Clear call its
            // Clear twice.
            RegisteredCaches.Add(cache);
        }

        public void Clear()
        {
            // A cache whose Clear registers another cache would change this list mid-enumeration,
            // and List<T> throws when that happens.
            foreach (var cache in RegisteredCaches)
                cache.Clear();
        }

        public bool TryGetScoped<TScope, TCache>(out TCache scopedCache)
        {
            object scopedCacheAsObject;
            // A stored null fails the is test, so SetScoped<S, C>(null) followed by
            // TryGetScoped<S, C> returns false.
            if (_scopedCaches.TryGetValue(typeof(TScope), typeof(TCache), out scopedCacheAsObject) && scopedCacheAsObject is TCache)
            {
                var cacheAsTCache = (TCache) scopedCacheAsObject;
                scopedCache = cacheAsTCache;
                return true;
            }
            scopedCache = default(TCache);
            return false;
        }

        public void SetScoped<TScope, TCache>(TCache scopedCache)
        {
            // The key is the type argument TCache, not the runtime type of the value, so
            // SetScoped<S, IFoo>(x) is found only through TryGetScoped<S, IFoo>.
            _scopedCaches.Set(typeof(TScope), typeof(TCache), scopedCache);
        }
    }

    public class KeyedSetCache<TKey, TItem> : KeyedSet<TKey, TItem>, ICache
    {
        public KeyedSetCache(ICacheManager cacheManager, IEqualityComparer<TKey> comparer = null)
            : base(comparer)
        {
            // A null cacheManager throws here, before the cache is usable.
            cacheManager.Register(this);
        }
    }
}
