/*
 * Synchronizes the description of the single object type given at construction between the online
 * backend and that type's description storage. No IsActive override is present here.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  internal sealed class DescriptionSynchronizer : MetadataSynchronizerBase<DataObjectDescription>
  {
    private readonly ObjectTypeName _objectTypeName;

    public DescriptionSynchronizer(ObjectTypeName objectTypeName, IOnlineBackend onlineBackend, ILocalBackend localBackend) : base(onlineBackend, localBackend)
    {
      _objectTypeName = objectTypeName;
    }

    protected override async Task<DataObjectDescription> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      // The cachedEtag parameter is not passed on, so the description is requested in full on
      // every online load.
      var dataObjectDescription = await OnlineBackend.GetDescription(_objectTypeName, cancellationToken);
      Logger.Info("successfully synced descriptions for {0}", _objectTypeName);
      return dataObjectDescription;
    }

    protected override IMetadataStorage<DataObjectDescription> GetMetadataStorage()
    {
      return MetadataStorages.GetDescription(_objectTypeName);
    }
  }
}
