using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
  public sealed class CombinedMetadataSynchronizer : MetadataSynchronizerBase<ObjectTypeMetadataCollection>
  {
    private readonly IEnumerable<ObjectTypeName> _newObjectTypeNames;
    private readonly IServerFeatureSet _serverFeatureSet;
    private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;

    protected override bool IsActive => _serverFeatureSet.MetadataEndpoint.IsAvailable;

    public CombinedMetadataSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IEnumerable<ObjectTypeName> newObjectTypeNames, IServerFeatureSet serverFeatureSet, IDataObjectDatabaseHandler dataObjectDatabaseHandler) : base(onlineBackend, localBackend)
    {
      _newObjectTypeNames = newObjectTypeNames;
      _serverFeatureSet = serverFeatureSet;
      _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
    }

    protected override async Task<ObjectTypeMetadataCollection> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
    {
      var metadata = await OnlineBackend.GetMetadata(_newObjectTypeNames, cachedEtag, cancellationToken);

      // A null result skips the search field check, so nothing is marked dirty when no new
      // metadata arrived.
      if (metadata != null)
      {
        await HandleSearchFieldChanges(metadata);
      }

      return metadata;
    }

    protected override IMetadataStorage<ObjectTypeMetadataCollection> GetMetadataStorage()
    {
      return MetadataStorages.GetMetadata(_newObjectTypeNames);
    }

    /// <summary>
    /// Search field changes will be marked for syncing next time a search is executed on an affected object type.
    /// Only changes will be legit to mark - already existed object types.
    /// Marking all search field changes for syncing does not actually hurt but it can cause performance drops.
    /// The work of creating schemas and triggers, updating records' search_column and executing a whole search will just be wasted.
    /// </summary>
    /// <param name="newMetadataCollection">New metadata collection from the backend.</param>
    /// <returns>Task to wait (for such a voodoo magic to be done).</returns>
    private async Task HandleSearchFieldChanges(ObjectTypeMetadataCollection newMetadataCollection)
    {
      // Starts empty so that when nothing is stored yet, the count check below returns early.
      var oldMetadataCollection = new ObjectTypeMetadataCollection();

      try
      {
        oldMetadataCollection = await GetMetadataStorage().LoadAsync();
      }
      catch (MetadataNotStoredException)
      {
        Logger.Info($"There is no metadata found in the database for {string.Join(", ", _newObjectTypeNames)} object types so we do not update the search fields");
      }

      // With no stored metadata there is no earlier search schema to compare against, so nothing
      // needs marking.
      if (0 == oldMetadataCollection.ObjectTypeNames.Count())
      {
        return;
      }

      var objectTypes = GatherObjectTypeNamesWithChangedSearchFieldNames(oldMetadataCollection, newMetadataCollection);

      if (objectTypes.Any())
      {
        await _dataObjectDatabaseHandler.SaveDirtySearchColumnObjectTypeNames(objectTypes);
      }
    }

    private List<ObjectTypeName> GatherObjectTypeNamesWithChangedSearchFieldNames(ObjectTypeMetadataCollection oldMetadataCollection, ObjectTypeMetadataCollection newMetadataCollection)
    {
      // Only types present in both old and new collections are compared; newly added or removed
      // types are not marked.
      return oldMetadataCollection.ObjectTypeNames.Where(objectTypeName => newMetadataCollection.ObjectTypeNames.Contains(objectTypeName))
              .Select(objectTypeName => new
              {
                  objectTypeName, oldSearchColumnNames = oldMetadataCollection[objectTypeName].Description.SearchColumnNames
              })
              .Select(a => new
              {
                  a, newSearchColumnNames = newMetadataCollection[a.objectTypeName].Description.SearchColumnNames
              })
              .Where(a => ContainsDifferentFieldName(a.a.oldSearchColumnNames.ToList(), a.newSearchColumnNames.ToList()))
              .Select(a => a.a.objectTypeName).ToList();
    }

    private bool ContainsDifferentFieldName(IList<FieldName> sourceList, IList<FieldName> targetList)
    {
      var sourceSet = new HashSet<FieldName>(sourceList);
      var targetSet = new HashSet<FieldName>(targetList);

      // The count check catches duplicates that sets hide: [A, A, B] against [A, B] counts 3
      // against 2 and is treated as changed even though the sets are equal.
      return sourceList.Count != targetList.Count || !sourceSet.SetEquals(targetSet);
    }
  }
}
