/*
 * Cache manager type for session-scoped caches; it adds nothing to CacheManager.
 */
using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	public class SessionAwareCacheManager : CacheManager, ISessionAwareCacheManager
	{
		public SessionAwareCacheManager()
		{
		}
	}
}
