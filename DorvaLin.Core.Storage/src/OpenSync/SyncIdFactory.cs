/*
 * Builds the sync identifier sent to the server from the given id and device id, the app version
 * and a set of sync features. A feature is requested only when the server reports it as available.
 * Dossier also depends on a user setting and is left out of initial syncs. When Dossier is
 * requested, the identifier additionally carries a fixed 30-day update window and the configured
 * dossier object types.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Setting;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync
{
    public class SyncIdFactory : ISyncIdFactory
    {
        // updated_date of objects to sync is restricted to 30 days
        // -> timeframe is <today minus 30 days>
        private const string SYNC_DOSSIER_LAST_UPDATED_DAYS = "30";
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ISettings _settings;

        public SyncIdFactory(IAppInfoProvider appInfoProvider, IServerFeatureSet serverFeatureSet, ISettings settings)
        {
            _appInfoProvider = appInfoProvider;
            _serverFeatureSet = serverFeatureSet;
            _settings = settings;
        }

        /// <summary>
        /// Example: if only the links and views server features are available, `Features` is
        /// {Links, Views} and both dossier fields stay unset. If no feature is available,
        /// `Features` is null, and the `?? false` also skips the dossier block.
        /// </summary>
        public ISyncId Create(string id, string deviceId, bool initialSync)
        {
            var syncId = new SyncId
            {
                Id = id,
                DeviceId = deviceId,
                AppVersionId = GetAppVersion(),
                Features = GetSyncFeatures(initialSync)
            };

            if (syncId.Features?.Contains(SyncFeature.Dossier) ?? false)
            {
                syncId.DossierLastUpdate = SYNC_DOSSIER_LAST_UPDATED_DAYS;
                syncId.DossierObjectTypes = GetDossierObjectTypes();
            }

            return syncId;
        }

        private string GetAppVersion()
        {
            return _appInfoProvider.Version;
        }

        private HashSet<SyncFeature> GetSyncFeatures(bool initialSync)
        {
            var syncFeatures = new HashSet<SyncFeature>();

            if (_serverFeatureSet.SyncFeatureLinks.IsAvailable)
                syncFeatures.Add(SyncFeature.Links);

            if (_serverFeatureSet.SyncFeatureViews.IsAvailable)
                syncFeatures.Add(SyncFeature.Views);

            if (_serverFeatureSet.SyncFeatureSettings.IsAvailable)
                syncFeatures.Add(SyncFeature.Settings);

            if (_serverFeatureSet.SyncFeatureRebateAndPriceLists.IsAvailable)
                syncFeatures.Add(SyncFeature.RebateAndPriceListData);

            // Dossier needs all three conditions: not an initial sync, the offline dossier setting
            // enabled, and the server feature available.
            if (!initialSync && _settings.DossierOfflineSyncEnabled.Value && _serverFeatureSet.SyncFeatureDossier.IsAvailable)
                syncFeatures.Add(SyncFeature.Dossier);

            // An empty set is returned as null rather than as an empty collection, so `Create`
            // must handle a null `Features`.
            if (!syncFeatures.Any())
                return null;

            return syncFeatures;
        }

        private ObjectTypeName[] GetDossierObjectTypes()
        {
            // A null setting value yields an empty array, so `DossierObjectTypes` is never null
            // once Dossier is requested.
            return _settings.DossierOfflineSyncTypes.Value?.ToArray() ?? new ObjectTypeName[] {};
        }
    }
}
