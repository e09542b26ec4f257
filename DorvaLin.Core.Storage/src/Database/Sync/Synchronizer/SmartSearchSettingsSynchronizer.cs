/*
 * Keeps the smart search settings in step between the online backend and the metadata database. It
 * overrides the base hooks to read the stored settings, fetch fresh settings online, store them
 * offline and remove the cached copy. The cached ETag is handed on to the backend call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class SmartSearchSettingsSynchronizer : MetadataSynchronizerBase<SmartSearchSettingsObject>
    {
        public SmartSearchSettingsSynchronizer(IOnlineBackend onlineBackend, DorvaLin.Core.Storage.Common.DatabaseHandler.IMetadataDatabaseHandler metadataDatabaseHandler) : base(onlineBackend, metadataDatabaseHandler)
        { }

        protected override async Task<SmartSearchSettingsObject> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetSmartSearchSettings();
        }

        /// <summary>
        /// Passes the cached ETag and optional token to the backend, logs success and returns
        /// whatever object the backend gives back.
        /// </summary>
        protected override async Task<SmartSearchSettingsObject> LoadOnline(string cachedEtag, CancellationToken? cancellationToken)
        {
            SmartSearchSettingsObject backendSettingsObject = await OnlineBackend.GetSmartSearchSettings(cachedEtag, cancellationToken);
            Logger.Info("successfully synced smart search settings");
            return backendSettingsObject;
        }

        protected override async Task StoreOffline(SmartSearchSettingsObject updatedObject)
        {
            await MetadataDatabaseHandler.StoreSmartSearchSettings(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveSmartSearchSettings();
        }
    }
}
