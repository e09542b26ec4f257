/*
 * Keyed set cache bound to the session-aware cache manager. A null comparer is forwarded to the
 * base unchanged.
 */
using System.Collections.Generic;
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareKeyedSetCache<TKey, TItem> : KeyedSetCache<TKey, TItem>
	{
		public SessionAwareKeyedSetCache(ISessionAwareCacheManager cacheManager, IEqualityComparer<TKey> keyComparer = null) : base(cacheManager, keyComparer)
		{
		}
	}
}
