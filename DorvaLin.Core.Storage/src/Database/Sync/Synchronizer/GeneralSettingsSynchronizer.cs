/*
 * Overrides that plug general settings into MetadataSynchronizerBase, each forwarding to the
 * metadata database handler or the online backend given to the constructor. Reads and writes of
 * the local copy go to the handler, while the download goes to the backend.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    /// <summary>
    /// Keeps the general settings in step with the backend, sending the cached ETag so unchanged
    /// settings are not downloaded again.
    /// </summary>
    internal sealed class GeneralSettingsSynchronizer : MetadataSynchronizerBase<GeneralSettingsObject>
    {
        /// <summary>
        /// Both dependencies go to the base class, which exposes them back as OnlineBackend and
        /// MetadataDatabaseHandler.
        /// </summary>
        public GeneralSettingsSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler)
            : base(onlineBackend, metadataDatabaseHandler)
        {
        }

        protected override async Task<GeneralSettingsObject> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetGeneralSettings();
        }

        protected override async Task<GeneralSettingsObject> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            // The cached ETag and optional cancellation token are passed through unchanged.
            var gms = await OnlineBackend.GetGeneralSettings(cachedEtag, cancellationToken);
            // Logged only once the awaited call has returned without throwing.
            Logger.Info("successfully synced general settings");
            return gms;
        }

        protected override async Task StoreOffline(GeneralSettingsObject updatedObject)
        {
            await MetadataDatabaseHandler.StoreGeneralSettings(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            // Deletes the locally stored general settings through the handler.
            await MetadataDatabaseHandler.RemoveGeneralSettings();
        }
    }
}
