/*
 * Keeps the locally stored dossier settings in step with the online backend by supplying the four
 * steps that MetadataSynchronizerBase runs in order: read the cached copy, fetch online, store,
 * and remove on access errors. Every online request also carries whether the offline dossier
 * feature is available.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class DossierSettingsSynchronizer : MetadataSynchronizerBase<DossierSettingsObject>
    {
        private readonly IFeatureSet _featureSet;
        public DossierSettingsSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler, IFeatureSet featureSet) :
            base(onlineBackend, metadataDatabaseHandler)
        {
            _featureSet = featureSet;
        }

        protected override async Task<DossierSettingsObject> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetDossierSettings();
        }

        protected override async Task<DossierSettingsObject> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            // The cached etag is taken from the settings already in the database, or is empty when
            // none are stored. A NotModifiedException from this call is swallowed by the base
            // class, and nothing is stored.
            var dossierSettings = await OnlineBackend.GetDossierSettings(_featureSet.OfflineDossier.IsAvailable, cachedEtag, cancellationToken);
            Logger.Info("successfully synced dossier settings");
            return dossierSettings;
        }

        protected override async Task StoreOffline(DossierSettingsObject updatedObject)
        {
            await MetadataDatabaseHandler.StoreDossierSettings(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveDossierSettings();
        }
    }
}
