/*
 * Two-level key-value cache tied to the session-aware cache manager. Either comparer may be left
 * null, and both are passed unchanged to the base cache.
 */
using System.Collections.Generic;
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareTwoLevelKeyDictionary<TKey1, TKey2, TItem> : TwoLevelKeyValueCache<TKey1, TKey2, TItem>
	{
		public SessionAwareTwoLevelKeyDictionary(ISessionAwareCacheManager sessionAwareCacheManager,
			IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null) :
			base(sessionAwareCacheManager, comparer1, comparer2)
		{
		}
	}
}
