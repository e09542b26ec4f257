/*
 * Loads server properties for a chosen set of property groups, giving the shared metadata loader
 * base a local storage and an online fetch. The group names are fixed at construction and reused
 * unchanged for both the storage lookup and the backend request. Each loader instance therefore
 * covers one group set, and a different set needs its own instance.
 */
using LorleRix.DomainEntity.Property;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{


    internal class ServerPropertiesMetadataLoader : CachePreferredMetadataLoader<ServerProperties>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;
        private readonly string[] _propertyGroups;

        public ServerPropertiesMetadataLoader(IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository, IOnlineBackend onlineBackend,
            IEnumerable<string> propertyGroups) :
            base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            // Copied once, so later changes to the caller's sequence do not reach this loader. A
            // null sequence throws here rather than on the first load.
            _propertyGroups = propertyGroups.ToArray();
        }

        protected override IMetadataStorage<ServerProperties> GetStorage()
        {
            return _metadataStorageRepository.GetServerProperties(_propertyGroups);
        }

       protected override async System.Threading.Tasks.Task<ServerProperties> LoadOnlineAsync(string knownEtag = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.LoadServerProperties(_propertyGroups, knownEtag, cancellationToken);
        }
    }
}
