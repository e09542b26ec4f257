/*
 * Synchronizes country settings. LoadOnlineAsync fetches them from the online backend with the
 * cached etag, and GetMetadataStorage points at the country settings storage.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  internal sealed class CountrySettingsSynchronizer : MetadataSynchronizerBase<CountrySettingsObject>
  {
    private readonly IServerFeatureSet _serverFeatureSet;

    /// <summary>
    /// IsActive follows whether the server feature set reports the countries endpoint as available.
    /// </summary>
    protected override bool IsActive => _serverFeatureSet.CountriesEndpoint.IsAvailable;

    public CountrySettingsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IServerFeatureSet serverFeatureSet)
        : base(onlineBackend, localBackend)
    {
      _serverFeatureSet = serverFeatureSet;
    }

    protected override async Task<CountrySettingsObject> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      // The backend result is returned as is, without logging or checks.
      return await OnlineBackend.GetCountrySettings(cachedEtag, cancellationToken);
    }

    protected override IMetadataStorage<CountrySettingsObject> GetMetadataStorage()
    {
      return MetadataStorages.GetCountrySettings();
    }
  }
}
