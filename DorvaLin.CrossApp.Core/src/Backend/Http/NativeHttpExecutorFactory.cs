/*
 * Creates HTTP executors for the native client stack. The factory holds the handler factory,
 * reachability observer and device-info provider it was constructed with. It passes these same
 * three instances to every executor it builds, so all executors report to one observer.
 */
using LorleRix.Backend.Http;

using DorvaLin.CrossApp.Core.Backend.Http.Client;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Interface.DeviceInfo;

namespace DorvaLin.CrossApp.Core.Backend.Http
{
    public class NativeHttpExecutorFactory : IHttpExecutorFactory
    {
        private readonly INativeHttpClientHandlerFactory _nativeHttpClientHandlerFactory;
        private readonly IServerReachabilityObserver _serverReachabilityObserver;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public NativeHttpExecutorFactory(INativeHttpClientHandlerFactory nativeHttpClientHandlerFactory, IServerReachabilityObserver serverReachabilityObserver, IDeviceInfoProvider deviceInfoProvider)
        {
            _nativeHttpClientHandlerFactory = nativeHttpClientHandlerFactory;
            _serverReachabilityObserver = serverReachabilityObserver;
            _deviceInfoProvider = deviceInfoProvider;
        }

        /// <summary>
        /// Every call returns a new NativeHttpExecutor; no executor is cached or reused.
        /// </summary>
        public IHttpExecutor Create()
        {
            return new NativeHttpExecutor(_nativeHttpClientHandlerFactory, _serverReachabilityObserver, _deviceInfoProvider);
        }
    }
}
