using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Metadata.Loading;
using DorvaLin.Core.Storage.OpenSync;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// Constructor and fields of the combined backend: the online backend (through
    /// BackendInterceptor) and the local backend, chosen by the offline setting and the
    /// server's and app's features.
    /// </summary>
    public partial class CombinedBackend : BackendInterceptor
    {
        private readonly ILocalBackend _localBackend;
        private readonly IMetadataLoaderRepository _metadataLoaderRepository;
        private readonly ISynchronizationManager _synchronizationManager;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IFeatureSet _featureSet;
        private readonly IOpenSyncConfiguration _openSyncConfiguration;
        private readonly ISettings _settings;

        public CombinedBackend(IOnlineBackend onlineBackend, INetworkStateProvider networkStateProvider, ILocalBackend localBackend,
            IMetadataLoaderRepository metadataLoaderRepository, ISynchronizationManager synchronizationManager, IAvailabilitySet availabilitySet,
            IServerFeatureSet serverFeatureSet, IFeatureSet featureSet, IOpenSyncConfiguration openSyncConfiguration, ISettings settings)
            : base(onlineBackend, networkStateProvider)
        {
            _localBackend = localBackend;
            _metadataLoaderRepository = metadataLoaderRepository;
            _synchronizationManager = synchronizationManager;
            _availabilitySet = availabilitySet;
            _serverFeatureSet = serverFeatureSet;
            _featureSet = featureSet;
            _openSyncConfiguration = openSyncConfiguration;
            _settings = settings;
        }

        private bool OfflineModeEnabled => _settings.OfflineEnabled.Value;

        /// <summary>
        /// The metadata helper of the left-out CombinedBackend.cs piece (the pieces here call it):
        /// checks login, runs the loader and runs it once more when there is no connection.
        /// </summary>
        private async Task<TMetadata> GetMetadataAsync<TMetadata>(Func<Task<TMetadata>> loader) where TMetadata : class, LorleRix.DomainEntity.IETagObject
        {
            await CheckLogin(null);
            try
            {
                return await loader();
            }
            catch (LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await loader();
            }
        }
    }
}
