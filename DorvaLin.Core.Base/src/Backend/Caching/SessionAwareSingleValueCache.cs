/*
 * Single-value cache whose constructor accepts only the session-aware cache manager.
 */
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareSingleValueCache<TValueType> : SingleValueCache<TValueType>
	{
		public SessionAwareSingleValueCache(ISessionAwareCacheManager cacheManager) : base(cacheManager)
		{
		}
	}
}
