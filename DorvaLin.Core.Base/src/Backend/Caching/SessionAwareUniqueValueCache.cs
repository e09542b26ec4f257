/*
 * Unique-value cache tied to the session-aware cache manager. The optional comparer, null by
 * default, is forwarded to the base.
 */
using System.Collections.Generic;
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareUniqueValueCache<TValueType> : UniqueValueCache<TValueType>
	{
		public SessionAwareUniqueValueCache(ISessionAwareCacheManager cacheManager,
			IEqualityComparer<TValueType> equalityComparer = null) : base(cacheManager, equalityComparer)
		{
		}
	}
}
