/*
 * Synchronizes currency settings. LoadOnlineAsync fetches them from the online backend with the
 * cached etag, and GetMetadataStorage points at the currency settings storage.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  internal sealed class CurrencySettingsSynchronizer : MetadataSynchronizerBase<CurrencySettingsObject>
  {
    private readonly IServerFeatureSet _serverFeatureSet;

    /// <summary>
    /// IsActive follows whether the server feature set reports currency settings as available.
    /// </summary>
    protected override bool IsActive => _serverFeatureSet.CurrencySettings.IsAvailable;

    public CurrencySettingsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IServerFeatureSet serverFeatureSet) : base(onlineBackend, localBackend)
    {
      _serverFeatureSet = serverFeatureSet;
    }

    protected override async Task<CurrencySettingsObject> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      // The backend result is returned as is, without logging or checks.
      return await OnlineBackend.GetCurrencySettings(cachedEtag, cancellationToken);
    }

    protected override IMetadataStorage<CurrencySettingsObject> GetMetadataStorage()
    {
      return MetadataStorages.GetCurrencySettings();
    }
  }
}
