/*
 * Key-value cache whose constructors accept only the session-aware cache manager. The optional
 * comparer decides when two keys are equal.
 */
using System.Collections.Generic;
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareKeyValueCache<TKeyType, TValueType> : KeyValueCache<TKeyType, TValueType>
	{
		public SessionAwareKeyValueCache(ISessionAwareCacheManager cacheManager) : base(cacheManager)
		{
		}

		public SessionAwareKeyValueCache(ISessionAwareCacheManager cacheManager, IEqualityComparer<TKeyType> keyComparer) : base(cacheManager, keyComparer)
		{
		}
	}
}
