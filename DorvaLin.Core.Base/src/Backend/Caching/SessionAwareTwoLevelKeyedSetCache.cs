/*
 * Two-level keyed set cache tied to the session-aware cache manager. Either comparer may be left
 * null, and both are passed unchanged to the base cache.
 */
using System.Collections.Generic;
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareTwoLevelKeyedSetCache<TKey1, TKey2, TItem> : TwoLevelKeyedSetCache<TKey1, TKey2, TItem>
	{
		public SessionAwareTwoLevelKeyedSetCache(ISessionAwareCacheManager sessionAwareCacheManager,
			IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null) :
			base(sessionAwareCacheManager, comparer1, comparer2)
		{
		}
	}
}
