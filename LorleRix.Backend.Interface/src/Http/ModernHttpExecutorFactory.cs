/*
 * Creates a ModernHttpExecutor for each set of login data, handing every executor the certificate
 * manager and reachability observer given at construction. Each executor gets its own per-host
 * certificate cache, while the static self-signed flag stays shared.
 */
using VelreRa.Http;
using LorleRix.Backend.Interface.Http.Interfaces;

namespace LorleRix.Backend.Interface.Http
{
    public class ModernHttpExecutorFactory : IHttpExecutorFactory
    {
        private readonly ICertificateManager _certificateManager;
        private readonly IServerReachabilityObserver _serverReachabilityObserver;

        public ModernHttpExecutorFactory(ICertificateManager certificateManager, IServerReachabilityObserver serverReachabilityObserver)
        {
            _certificateManager = certificateManager;
            _serverReachabilityObserver = serverReachabilityObserver;
        }

        public IHttpExecutor Create(ILoginData loginData)
        {
            return new ModernHttpExecutor(loginData, _certificateManager, _serverReachabilityObserver);
        }
    }
}
