/*
 * Synchronizes server properties for the property groups that the property loader derives from the
 * available object type names. The group list is computed once, on first use, and reused for the
 * stored lookup, the online request and storage. A run happens only when property loading is
 * available on the server and at least one group results.
 */
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Server.Feature;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity.Property;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    public class ServerPropertySynchronizer : MetadataSynchronizerBase<ServerProperties>
    {
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly System.Lazy<List<string>> _groupsToLoad;

        public ServerPropertySynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler, IServerSettingsPropertyLoader propertyLoader, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IServerFeatureSet serverFeatureSet) :
            base(onlineBackend, metadataDatabaseHandler)
        {
            _serverFeatureSet = serverFeatureSet;
            // The loader is not asked until IsActive reads Value. Because && short-circuits, it is
            // not asked at all when property loading is unavailable. Once computed, the list does
            // not change for this instance.
            _groupsToLoad = new System.Lazy<List<string>>(() => propertyLoader.GetPropertyGroups(objectTypeDefinitionRepository.AvailableObjectTypeNames).ToList());
        }

        protected override bool IsActive => _serverFeatureSet.PropertyLoading.IsAvailable && _groupsToLoad.Value.Any();

        protected override async Task<ServerProperties> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.LoadServerProperties(_groupsToLoad.Value);
        }

        protected override async Task<ServerProperties> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            // The cached etag is ignored, so properties are fetched and stored on every active
            // run.
            return await OnlineBackend.LoadServerProperties(_groupsToLoad.Value, cancellationToken);
        }

        protected override async Task StoreOffline(ServerProperties updatedObject)
        {
            await MetadataDatabaseHandler.StoreServerProperties(_groupsToLoad.Value, updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            // Removal overwrites the cache with an empty group list and a new, empty
            // ServerProperties instead of calling a remove method.
            await MetadataDatabaseHandler.StoreServerProperties(Enumerable.Empty<string>(), new ServerProperties());
        }
    }
}
