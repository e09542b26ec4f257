/*
 * Clears the session-aware cache on logout, so cached data from one session is not kept for the
 * next one.
 */
namespace DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler
{
    using DorvaLin.Core.Base.Backend.Caching;

    public class SessionAwareCacheLifecycleHandler : LifecycleHandlerBase
    {
        private readonly ISessionAwareCacheManager _sessionAwareCacheManager;

        public SessionAwareCacheLifecycleHandler(ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _sessionAwareCacheManager = sessionAwareCacheManager;
        }

        public override void OnLogout()
        {
            _sessionAwareCacheManager.Clear();
        }
    }
}
