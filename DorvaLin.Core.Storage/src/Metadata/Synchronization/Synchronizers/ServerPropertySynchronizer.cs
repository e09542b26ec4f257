/*
 * Loads server properties for the property groups that the settings loader derives from every
 * object type name in the definition repository, then caches them in a storage chosen by that
 * group list. It reports itself active only when property loading is available and at least one
 * group exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Setting.Server.Property;
using DorvaLin.Core.DSL.Model;
using LorleRix.Backend;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Property;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    public class ServerPropertySynchronizer : MetadataSynchronizerBase<ServerProperties>
    {
        private readonly IServerFeatureSet _serverFeatureSet;
        /// <summary>
        /// Lazy defers the group query until first use, then reuses one list for both the request
        /// and the storage.
        /// </summary>
        private readonly Lazy<List<string>> _groupsToLoad;
        /// <summary>
        /// The &amp;&amp; short-circuits, so the group list is never computed when property loading
        /// is unavailable.
        /// </summary>
        protected override bool IsActive { get { return _serverFeatureSet.PropertyLoading.IsAvailable && _groupsToLoad.Value.Any(); } }

        public ServerPropertySynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IServerSettingsPropertyLoader propertyLoader, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IServerFeatureSet serverFeatureSet) : base(onlineBackend, localBackend)
        {
            _serverFeatureSet = serverFeatureSet;
            _groupsToLoad = new Lazy<List<string>>(() => propertyLoader.GetPropertyGroups(objectTypeDefinitionRepository.ObjectTypeNames).ToList());
        }

        protected override async Task<ServerProperties> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await OnlineBackend.LoadServerProperties(_groupsToLoad.Value, cachedEtag, cancellationToken);
        }

        protected override IMetadataStorage<ServerProperties> GetMetadataStorage()
        {
            return MetadataStorages.GetServerProperties(_groupsToLoad.Value);
        }
    }
}
