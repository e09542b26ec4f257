/*
 * Answers the backend's metadata queries by handing each one to _metadataLoaderRepository. These
 * cover the current user, object type metadata, address field relations, sync info, users, groups
 * and resources. Each override picks a loader from that repository, using a property for data that
 * needs no arguments or a method call for data that depends on object type names, and then calls
 * GetAsync on it. The cachedEtag and cancellation token are passed through unchanged, and the
 * awaited result is returned as is, so any exception from GetAsync reaches the caller directly. No
 * state besides the shared repository field is used here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        public async override Task<CurrentUserObject> GetUserSelf(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.UserSelf.GetAsync(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// The type name sequence goes to ObjectTypeMetadata without checks, so that method decides
        /// how null or empty input is handled.
        /// </summary>
        public async override Task<ObjectTypeMetadataCollection> GetMetadata(
            IEnumerable<ObjectTypeName> objectTypeNames,
            string cachedEtag,
            CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.ObjectTypeMetadata(objectTypeNames).GetAsync(cachedEtag, cancellationToken);
        }

        public async override Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.AddressFieldRelations.GetAsync(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Unlike GetMetadata, this loader is selected by a single object type name instead of a
        /// sequence.
        /// </summary>
        public async override Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.SyncInfo(objectTypeName).GetAsync(cachedEtag, cancellationToken);
        }

        public async override Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.Users.GetAsync(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Differs from the parameterless overload only in using the UsersWithForeignAccess loader
        /// built from the given object types; the GetGroups and GetResources overloads below follow
        /// the same pattern.
        /// </summary>
        public async override Task<PermissionOwnerList<UserObject>> GetUsers(
            IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType,
            string cachedEtag,
            CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.UsersWithForeignAccess(foreignEditPermissionsForObjectType).GetAsync(cachedEtag, cancellationToken);
        }

        public async override Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.Groups.GetAsync(cachedEtag, cancellationToken);
        }

        public async override Task<PermissionOwnerList<GroupObject>> GetGroups(
            IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType,
            string cachedEtag,
            CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.GroupsWithForeignAccess(foreignEditPermissionsForObjectType).GetAsync(cachedEtag, cancellationToken);
        }

        public async override Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.Resources.GetAsync(cachedEtag, cancellationToken);
        }

        public async override Task<PermissionOwnerList<ResourceObject>> GetResources(
            IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType,
            string cachedEtag,
            CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.ResourcesWithForeignAccess(foreignEditPermissionsForObjectType).GetAsync(cachedEtag, cancellationToken);
        }
    }
}
