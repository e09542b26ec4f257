/*
 * A two-key dictionary that doubles as a cache by registering itself with the cache manager on
 * construction.
 */
using System.Collections.Generic;
using VelreRa.Collection;

namespace VelreRa.Caching
{
	public class TwoLevelKeyValueCache<TKey1, TKey2, TItem> : TwoLevelKeyDictionary<TKey1, TKey2, TItem>, ICache
	{
		/// <summary>
		/// Null comparers are passed to the base dictionary unchanged.
		/// </summary>
		public TwoLevelKeyValueCache(ICacheManager cacheManager, IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null)
			: base(comparer1, comparer2)
		{
			cacheManager.Register(this);
		}
	}
}
