using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend;

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// The platform-neutral part of the device information: the platform supplies the raw values
    /// (device id, network type, capabilities, culture), and this class hashes the device id, keeps
    /// the network and server connection state and raises the change events. The same instance is
    /// registered as network state provider and server reachability observer.
    /// </summary>
    public abstract class DeviceInfoProviderBase : IDeviceInfoProvider, INetworkStateProvider, IServerReachabilityObserver,
        LorleRix.Backend.Interface.Http.Interfaces.IServerReachabilityObserver
    {
        protected static readonly ILogger Logger = LogManager.Get<DeviceInfoProviderBase>();

        private readonly IHashUtil _hashUtil;
        private readonly object _stateLock = new object();
        private string _deviceId;
        private IDeviceCulture _formatCulture;
        private NetworkConnectionType? _networkConnectionType;

        /// <summary>
        /// The server counts as reachable until a request tells otherwise, so the first request is
        /// tried at all.
        /// </summary>
        private ServerConnectionState _serverConnectionState = ServerConnectionState.Connected;

        protected DeviceInfoProviderBase(IHashUtil hashUtil)
        {
            _hashUtil = hashUtil;
        }

        public event EventHandler<ServerConnectionStateChangedEventArgs> ServerConnectionStateChanged;

        public event EventHandler<NetworkConnectionTypeChangedEventArgs> NetworkConnectionTypeChanged;

        /// <summary>
        /// The platform's own device id, which is passed on only as a hash.
        /// </summary>
        protected abstract string PlatformDeviceId { get; }

        public string DeviceId => _deviceId ?? (_deviceId = _hashUtil.GenerateSha256Hash(PlatformDeviceId ?? string.Empty));

        public abstract string DeviceName { get; }

        public abstract string DeviceModel { get; }

        public abstract bool IsPhoneDevice { get; }

        public abstract bool IsMobileNetworkSupported { get; }

        public abstract DisplayResolutionClass GetDisplayResolutionScale();

        /// <summary>
        /// Built once, on first use.
        /// </summary>
        public IDeviceCulture FormatCulture => _formatCulture ?? (_formatCulture = CreateFormatCulture());

        public string DeviceLanguage => FormatCulture.LanguageCode;

        public Task<bool> HasCapabilityAsync(DeviceCapability deviceCapability)
        {
            return CalculateCapabilityAsync(deviceCapability);
        }

        /// <summary>
        /// Read from the platform on first use; afterwards it changes only through
        /// <see cref="UpdateNetworkState"/>.
        /// </summary>
        public NetworkConnectionType NetworkConnectionType
        {
            get
            {
                lock (_stateLock)
                {
                    if (!_networkConnectionType.HasValue)
                    {
                        _networkConnectionType = DetermineNetworkConnection();
                    }

                    return _networkConnectionType.Value;
                }
            }
        }

        public bool NetworkConnectionAvailable => NetworkConnectionType != NetworkConnectionType.None;

        public bool ConnectionToTheServerAvailable
        {
            get
            {
                lock (_stateLock)
                {
                    return _serverConnectionState == ServerConnectionState.Connected && NetworkConnectionAvailable;
                }
            }
        }

        /// <summary>
        /// Uses the ranking of the enum: None, Mobile, WiFi, Cable.
        /// </summary>
        public bool IsNetworkConnectionAtLeast(NetworkConnectionType networkConnectionType)
        {
            return NetworkConnectionType >= networkConnectionType;
        }

        public abstract void LogNetworkState();

        public void ServerIsReachable()
        {
            SetServerConnectionState(ServerConnectionState.Connected);
        }

        public void ServerIsUnreachable()
        {
            SetServerConnectionState(ServerConnectionState.NotConnected);
        }

        protected abstract Task<bool> CalculateCapabilityAsync(DeviceCapability deviceCapability);

        protected abstract IDeviceCulture CreateFormatCulture();

        protected abstract NetworkConnectionType DetermineNetworkConnection();

        /// <summary>
        /// Reads the network type from the platform again and raises NetworkConnectionTypeChanged
        /// when it differs from the last one.
        /// </summary>
        protected void UpdateNetworkState()
        {
            NetworkConnectionType newType = DetermineNetworkConnection();
            NetworkConnectionType oldType;

            lock (_stateLock)
            {
                oldType = _networkConnectionType ?? newType;
                _networkConnectionType = newType;
            }

            if (oldType != newType)
            {
                Logger.Info($"Network connection changed from {oldType} to {newType}");
                NetworkConnectionTypeChanged?.Invoke(this, new NetworkConnectionTypeChangedEventArgs(oldType, newType));
            }
        }

        private void SetServerConnectionState(ServerConnectionState newState)
        {
            ServerConnectionState oldState;

            lock (_stateLock)
            {
                oldState = _serverConnectionState;
                _serverConnectionState = newState;
            }

            if (oldState != newState)
            {
                Logger.Info($"Server connection changed from {oldState} to {newState}");
                ServerConnectionStateChanged?.Invoke(this, new ServerConnectionStateChangedEventArgs(oldState, newState));
            }
        }
    }
}
