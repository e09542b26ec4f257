/*
 * Plugs general settings into the etag-based sync of MetadataSynchronizerBase. The base class
 * calls GetMetadataStorage for the local location and LoadOnlineAsync to fetch with the cached
 * etag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.DomainEntity.Settings;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class GeneralSettingsSynchronizer : MetadataSynchronizerBase<GeneralSettingsObject>
    {
        public GeneralSettingsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend)
            : base(onlineBackend, localBackend)
        {
        }

        protected override async Task<GeneralSettingsObject> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // Exceptions from the fetch, such as NotModifiedException, go to the base class's
            // handlers. When that happens, the success log below is skipped.
            var retVal = await OnlineBackend.GetGeneralSettings(cachedEtag, cancellationToken);

            Logger.Info("successfully synced general settings");

            return retVal;
        }

        protected override IMetadataStorage<GeneralSettingsObject> GetMetadataStorage()
        {
            return MetadataStorages.GetGeneralSettings();
        }
    }
}
