/*
 * Loads the metadata of a chosen set of object types. It pairs the storage that the repository
 * returns for those names with an online backend request for the same names. Both sources get the
 * one array built in the constructor. The etag and cancellation token pass to the backend
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class ObjectTypesMetadataLoader : CachePreferredMetadataLoader<ObjectTypeMetadataCollection>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        private readonly ObjectTypeName[] _objectTypeNames;

        public ObjectTypesMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend,
            IEnumerable<ObjectTypeName> objectTypeNames)
            : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
            // Taking a snapshot of the names keeps the storage key and the online request from
            // drifting apart between calls.
            _objectTypeNames = objectTypeNames.ToArray();
        }

        protected override IMetadataStorage<ObjectTypeMetadataCollection> GetStorage() =>
            _metadataStorageRepository.GetObjectTypeMetadata(_objectTypeNames);

        protected override async Task<ObjectTypeMetadataCollection> LoadOnlineAsync(string knownEtag = null,
            CancellationToken? cancellationToken = null) =>
            await _onlineBackend.GetMetadata(_objectTypeNames, knownEtag, cancellationToken);
    }
}
