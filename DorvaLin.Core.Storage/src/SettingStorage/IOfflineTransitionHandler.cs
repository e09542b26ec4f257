/*
 * Declares asynchronous enabling and disabling of offline mode, a lookup of the offline state,
 * attempts to initialize or invalidate the cache, and the cache-owning session.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.SettingStorage
{
	public interface IOfflineTransitionHandler
	{
		Task EnableOffline();
		Task DisableOffline();
		Task DisableOfflineIfEnabledForCurrentSession();
		Task<OfflineState> GetOfflineState();
		Task TryInitializeCache();
		Task TryInvalidateCache();
		Task<SessionReference> GetCacheOwner();
	}
}
