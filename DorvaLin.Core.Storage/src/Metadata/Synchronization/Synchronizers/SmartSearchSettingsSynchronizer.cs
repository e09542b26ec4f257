/*
 * Fetches the smart search settings with the cached etag, logs success, and caches them in the
 * smart search settings storage. It has no IsActive override, unlike the feature-gated
 * synchronizers.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity.Settings;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class SmartSearchSettingsSynchronizer : MetadataSynchronizerBase<SmartSearchSettingsObject>
    {
        public SmartSearchSettingsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<SmartSearchSettingsObject> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // The log line follows the await, so it runs only when the request completed without
            // throwing.
            var settings = await OnlineBackend.GetSmartSearchSettings(cachedEtag, cancellationToken);
            Logger.Info("successfully synced smart search settings");
            return settings;
        }

        protected override IMetadataStorage<SmartSearchSettingsObject> GetMetadataStorage()
        {
            return MetadataStorages.GetSmartSearchSettings();
        }
    }
}
