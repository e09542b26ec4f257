/*
 * Coordinates the metadata refresh for a set of object types. First it clears cached metadata for
 * types the definition repository still lists but the new set lacks. Then it syncs schema and
 * description, either in one combined request or per type, depending on the combined-metadata
 * feature flag. Last, it runs a sync-info step for APPOINTMENT when that type is in the set. Each
 * step is awaited in turn, so a failure that escapes one step stops the rest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Common.DatabaseHandler;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class ObjectTypeMetaDataSynchronizer : ISynchronizer
    {
        private readonly IOnlineBackend _onlineBackend;
        private readonly IMetadataDatabaseHandler _metadataDatabaseHandler;
        /// <summary>
        /// The object types that should remain. The list is used for the cleanup difference and the
        /// per-type loop, and it is passed whole to the combined synchronizer.
        /// </summary>
        private readonly List<ObjectTypeName> _objectTypeNames;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly IFeatureSet _featureSet;

        public ObjectTypeMetaDataSynchronizer(
            List<ObjectTypeName> objectTypeNames,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IOnlineBackend onlineBackend,
            IMetadataDatabaseHandler metadataDatabaseHandler,
            IDataObjectDatabaseHandler dataObjectDatabaseHandler,
            IFeatureSet featureSet)
        {
            _onlineBackend = onlineBackend;
            _metadataDatabaseHandler = metadataDatabaseHandler;
            _objectTypeNames = objectTypeNames;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _featureSet = featureSet;
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            // Cleanup comes first, so stale types are cleared before any new metadata is written.
            await CleanNotLongerAvailableObjectTypesFromCache();

            if (_featureSet.CombinedMetadataCall.IsAvailable)
            {
                await SyncMetadataInSingleCall(cancellationToken);
            }
            else
            {
                await SyncMetadataInSeparateCalls(cancellationToken);
            }
            if (_objectTypeNames.Contains("APPOINTMENT"))
              {
                await new SyncInfoSynchronizer("APPOINTMENT", _onlineBackend, _metadataDatabaseHandler).Run(cancellationToken);
            }
        }

        private async Task CleanNotLongerAvailableObjectTypesFromCache()
        {
            // Repository names minus the new list, without duplicates. For example, repository A,
            // B, C and new list A, C clear only B. An empty new list clears every name the
            // repository lists.
            var notLongerAvailableObjectTypes = _objectTypeDefinitionRepository.AvailableObjectTypeNames.Except(_objectTypeNames).ToList();
            foreach (var objectTypeName in notLongerAvailableObjectTypes)
            {
                await _metadataDatabaseHandler.ClearObjectTypeName(objectTypeName);
            }
        }

        private async Task SyncMetadataInSeparateCalls(CancellationToken? cancellationToken)
        {
            foreach (var objectTypeName in _objectTypeNames)
            {
                // Runs schema then description for each type, one type after another.
                await new SchemaSynchronizer(objectTypeName, _onlineBackend, _metadataDatabaseHandler).Run(cancellationToken);
                await new DescriptionSynchronizer(objectTypeName, _onlineBackend, _metadataDatabaseHandler).Run(cancellationToken);
            }
        }

        private async Task SyncMetadataInSingleCall(CancellationToken? cancellationToken)
        {
            await new CombinedMetadataSynchronizer(
                _onlineBackend,
                _metadataDatabaseHandler,
                _objectTypeNames,
                _featureSet,
                _dataObjectDatabaseHandler).Run(cancellationToken);
        }
    }
}
