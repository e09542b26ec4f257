/*
 * Empties the session-aware cache on logout, so data cached during one session is gone before the
 * next session begins.
 */
using DorvaLin.Core.Base.Backend.Caching;

namespace DorvaLin.CrossApp.Core.Lifecycle.Handler
{
    public class SessionAwareCacheLifecycleHandler : LifecycleHandlerBase
    {
        private readonly ISessionAwareCacheManager _sessionAwareCacheManager;

        public SessionAwareCacheLifecycleHandler(ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _sessionAwareCacheManager = sessionAwareCacheManager;
        }

        /// <summary>
        /// The cache is cleared inline during the logout notification.
        /// </summary>
        public override void OnLogout()
        {
            _sessionAwareCacheManager.Clear();
        }
    }
}
