using VelreRa.Caching;

namespace DorvaLin.Core.Base.Backend.Caching
{
	/// <summary>
	/// The cache manager whose caches live as long as one session; clearing it drops every
	/// session-bound cache together.
	/// </summary>
	public interface ISessionAwareCacheManager : ICacheManager
	{
	}
}
