/*
 * Synchronizes dossier settings between the online backend and the dossier settings storage. No
 * server feature check of its own is made here.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  internal sealed class DossierSettingsSynchronizer : MetadataSynchronizerBase<DossierSettingsObject>
  {
    private readonly IFeatureSet _featureSet;

    public DossierSettingsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IFeatureSet featureSet) : base(onlineBackend, localBackend)
    {
      _featureSet = featureSet;
    }

    protected override async Task<DossierSettingsObject> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      // Whether the offline dossier feature is available in the client feature set is sent as a
      // flag along with the cached etag.
      var dossierSettings = await OnlineBackend.GetDossierSettings(_featureSet.OfflineDossier.IsAvailable, cachedEtag, cancellationToken);
      Logger.Info("successfully synced dossier settings");
      return dossierSettings;
    }

    protected override IMetadataStorage<DossierSettingsObject> GetMetadataStorage()
    {
      return MetadataStorages.GetDossierSettings();
    }
  }
}
