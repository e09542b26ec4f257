/*
 * Synchronizes Crafty app setting schemas. LoadOnlineAsync fetches them from the online backend
 * with the cached etag, and GetMetadataStorage points at the matching storage.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Crafty.Settings;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  public class CraftyAppSettingSchemasSynchronizer : MetadataSynchronizerBase<CraftyAppSettingSchemas>
  {
    private readonly IServerFeatureSet _serverFeatureSet;

    /// <summary>
    /// IsActive follows whether the server feature set reports the Crafty app settings endpoints as
    /// available.
    /// </summary>
    protected override bool IsActive => _serverFeatureSet.CraftyAppSettingsEndpoints.IsAvailable;

    public CraftyAppSettingSchemasSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IServerFeatureSet serverFeatureSet) : base(onlineBackend, localBackend)
    {
      _serverFeatureSet = serverFeatureSet;
    }

    protected override async Task<CraftyAppSettingSchemas> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      // The backend result is returned as is, without logging or checks.
      return await OnlineBackend.GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
    }

    protected override IMetadataStorage<CraftyAppSettingSchemas> GetMetadataStorage()
    {
      return MetadataStorages.GetCraftyAppSettingSchemas();
    }
  }
}
