/*
 * Supplies group metadata to the inherited loader from two sources: the group store held by the
 * metadata storage repository, and a request to the online backend. The base constructor receives
 * the loader controller. This class only chooses the sources and hands the etag and cancellation
 * token through unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class GroupsMetadataLoader : CachePreferredMetadataLoader<PermissionOwnerList<GroupObject>>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        public GroupsMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend
            )
            : base(loaderController)
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;
        }

        protected override IMetadataStorage<PermissionOwnerList<GroupObject>> GetStorage()
        {
            return _metadataStorageRepository.GetGroups();
        }

        protected override async Task<PermissionOwnerList<GroupObject>> LoadOnlineAsync(string knownEtag = null,
            CancellationToken? cancellationToken = null)
        {
            // Both optional arguments go to the backend as they are, so callers that leave them
            // out pass null.
            return await _onlineBackend.GetGroups(knownEtag, cancellationToken);
        }
    }
}
