/*
 * Refreshes per-object-type metadata for the configured object types. Run first deletes the cached
 * schema and description of every type the definition repository knows but the configured list
 * lacks. It then takes one sync path: a combined request when the server's metadata endpoint is
 * available, otherwise a schema request and a description request for each type. Finally, when
 * APPOINTMENT is in the list, it runs a sync info pass for that type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class ObjectTypeMetaDataSynchronizer : ISynchronizer
    {
        private readonly IOnlineBackend _onlineBackend;
        private readonly ILocalBackend _localBackend;

        private readonly IReadOnlyCollection<ObjectTypeName> _objectTypeNames;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly IServerFeatureSet _serverFeatureSet;

        public ObjectTypeMetaDataSynchronizer(IReadOnlyCollection<ObjectTypeName> objectTypeNames,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IOnlineBackend onlineBackend,
            ILocalBackend localBackend, IDataObjectDatabaseHandler dataObjectDatabaseHandler,
            IServerFeatureSet serverFeatureSet)
        {
            _onlineBackend = onlineBackend;
            _localBackend = localBackend;
            _objectTypeNames = objectTypeNames;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _serverFeatureSet = serverFeatureSet;
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            // Cleanup is awaited before any fetch, so stale types are removed before the new
            // metadata is requested.
            await CleanNotLongerAvailableObjectTypesFromCache();

            if (_serverFeatureSet.MetadataEndpoint.IsAvailable)
            {
                await SyncMetadataInSingleCall(cancellationToken);
            }
            else
            {
                await SyncMetadataInSeparateCalls(cancellationToken);
            }

            // Only APPOINTMENT gets a sync info pass, and SyncInfoSynchronizer further gates it on
            // the sync info endpoint.
            if (_objectTypeNames.Any(objectTypeName => objectTypeName == (ObjectTypeName)"APPOINTMENT"))
            {
                await new SyncInfoSynchronizer((ObjectTypeName)"APPOINTMENT", _onlineBackend, _localBackend, _serverFeatureSet).Run(cancellationToken);
            }
        }

        private async Task CleanNotLongerAvailableObjectTypesFromCache()
        {
            // This is a set difference of known names minus configured names. ToList materializes
            // it before the awaited removals. For example, known {A, B, C} and configured {A, C}
            // removes only B.
            var noLongerAvailableObjectTypeNames = _objectTypeDefinitionRepository.ObjectTypeNames.Except(_objectTypeNames).ToList();
            foreach (var objectTypeName in noLongerAvailableObjectTypeNames)
            {
                await _localBackend.MetadataStorages.GetSchema(objectTypeName).RemoveAsync();
                await _localBackend.MetadataStorages.GetDescription(objectTypeName).RemoveAsync();
            }
        }

        private async Task SyncMetadataInSeparateCalls(CancellationToken? cancellationToken)
        {
            // Types are handled one at a time, and each awaits its schema before its description.
            foreach (var objectTypeName in _objectTypeNames)
            {
                await new SchemaSynchronizer(objectTypeName, _onlineBackend, _localBackend).Run(cancellationToken);
                await new DescriptionSynchronizer(objectTypeName, _onlineBackend, _localBackend).Run(cancellationToken);
            }
        }

        private async Task SyncMetadataInSingleCall(CancellationToken? cancellationToken)
        {
            // Only this path receives the data object database handler.
            await new CombinedMetadataSynchronizer(_onlineBackend, _localBackend, _objectTypeNames, _serverFeatureSet, 
                _dataObjectDatabaseHandler).Run(cancellationToken);
        }
    }
}
