/*
 * Supplies the users, groups and resources that can own permissions, each list obtained through
 * PermissionOwnerCache with a factory that downloads it from the backend. When the per-record-type
 * feature is available, the factory also downloads the owners for every known object type and adds
 * those rights onto the matching owners in the full list. A single semaphore lets only one such
 * merge run at a time across all three kinds. Filtering methods then narrow the lists by rights
 * for an object type, by GUID, or by walking a group's chain of super groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using IDataPermissionOwnerRepository = DorvaLin.Core.Framework.Data.Permission.Owner.IPermissionOwnerRepository;

namespace DorvaLin.Core.Framework.Metadata.PermissionOwner
{
    public class PermissionOwnerRepository : IPermissionOwnerRepository, IDataPermissionOwnerRepository
    {
        private static readonly ILogger Logger = LogManager.Get<PermissionOwnerRepository>();
        private readonly IBackend _backend;
        private readonly PermissionOwnerCache _permissionOwnerCache;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFeatureSet _featureSet;
        private readonly SemaphoreSlim _mergeSemaphore = new SemaphoreSlim(1);

        public PermissionOwnerRepository(IBackend backend, PermissionOwnerCache permissionOwnerCache,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFeatureSet featureSet)
        {
            _backend = backend;
            _permissionOwnerCache = permissionOwnerCache;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _featureSet = featureSet;
        }

        public async Task<PermissionOwnerList<UserObject>> GetAllUsers()
        {
            // The factory is only passed to the cache here; the download and merge run inside
            // GetMergedPermissionOwners when the cache invokes it.
            return (PermissionOwnerList<UserObject>)await _permissionOwnerCache.GetPermissionOwnerList<UserObject>(
                () =>
                {
                    return GetMergedPermissionOwners<UserObject>(() => _backend.GetUsers(), types =>
                        _backend.GetUsers(types));
                });
        }

        public async Task<PermissionOwnerList<UserObject>> GetAccessibleUsers(ObjectTypeName objectTypeName)
        {
            var permissionOwnerList = await GetAllUsers();

            // An empty object type or an unavailable feature returns the cached list itself rather
            // than a copy. Otherwise a new list holds only owners with rights for that type.
            if (string.IsNullOrEmpty(objectTypeName) ||
                !_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable)
            {
                return permissionOwnerList;
            }

            var accessibleUsersList = new PermissionOwnerList<UserObject>();
            accessibleUsersList.AddRange(permissionOwnerList.Where(p => p.HasRightForObjectType(objectTypeName)));
            return accessibleUsersList;
        }

        public async Task<PermissionOwnerList<GroupObject>> GetAllGroups()
        {
            return (PermissionOwnerList<GroupObject>)await _permissionOwnerCache.GetPermissionOwnerList<GroupObject>(
                () =>
                {
                    return GetMergedPermissionOwners<GroupObject>(() => _backend.GetGroups(),
                        types => _backend.GetGroups(types));
                });
        }

        public async Task<PermissionOwnerList<GroupObject>> GetAccessibleGroups(ObjectTypeName objectTypeName)
        {
            var permissionOwnerList = await GetAllGroups();

            if (string.IsNullOrEmpty(objectTypeName) || !_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable)
            {
                return permissionOwnerList;
            }

            var accessibleGroupsList = new PermissionOwnerList<GroupObject>();
            accessibleGroupsList.AddRange(permissionOwnerList.Where(p => p.HasRightForObjectType(objectTypeName)));
            return accessibleGroupsList;
        }

        public async Task<PermissionOwnerList<ResourceObject>> GetAllResources()
        {
            return (PermissionOwnerList<ResourceObject>)await _permissionOwnerCache.GetPermissionOwnerList<ResourceObject>(
                () =>
                {
                    return GetMergedPermissionOwners<ResourceObject>(() => _backend.GetResources(),
                        types => _backend.GetResources(types));
                });
        }

        public async Task<PermissionOwnerList<ResourceObject>> GetAccessibleResources(ObjectTypeName objectTypeName)
        {
            var permissionOwnerList = await GetAllResources();

            if (string.IsNullOrEmpty(objectTypeName) || !_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable)
            {
                return permissionOwnerList;
            }

            var accessibleResourcesList = new PermissionOwnerList<ResourceObject>();
            accessibleResourcesList.AddRange(permissionOwnerList.Where(p => p.HasRightForObjectType(objectTypeName)));
            return accessibleResourcesList;
        }

        /// <summary>
        /// The first function downloads the full list and the second downloads owners per object
        /// type. Only BackendException is caught, so other exceptions reach the caller.
        /// </summary>
        private async Task<PermissionOwnerList<T>> GetMergedPermissionOwners<T>(
            System.Func<Task<PermissionOwnerList<T>>> getAllFunc,
            System.Func<List<ObjectTypeName>, Task<PermissionOwnerList<T>>> getByObjectTypeFunc)
            where T : IPermissionObject
        {
            PermissionOwnerList<T> permissionOwnerList = null;

            try
            {
                permissionOwnerList = await getAllFunc();
                await MergeObjectTypePermissions(permissionOwnerList, getByObjectTypeFunc);
            }
            catch (BackendException ex)
            {
                Logger.Error("Failed downloading permission owners.", ex);
                // A null list here means the full download itself failed, as opposed to only the
                // merge.
                if (permissionOwnerList == null)
                {
                    _permissionOwnerCache.Remove(typeof(T));
                }
            }

            // If the first download fails the result is empty, and its cache entry is dropped so
            // the next call downloads again. If only the merge fails, the full list is returned
            // without per-record-type rights.
            return permissionOwnerList ?? new PermissionOwnerList<T>();
        }

        public async Task InitializePermissionOwners()
        {
            // The three downloads start together. Their merges still run one after another because
            // of the semaphore.
            await Task.WhenAll(
                GetAllUsers(),
                GetAllGroups(),
                GetAllResources());
        }

        /// <summary>
        /// Returns every group reachable upward from the owner's direct super groups. For example,
        /// a user in A, where A's super group is B and B's is C, yields A, B and C.
        /// </summary>
        public async Task<IEnumerable<GroupObject>> GetAllGroupsForPermissionOwner(IPermissionObject permissionObject)
        {
            var groups = await GetAllGroups();
            // ToDictionary throws if two groups share a GGUID.
            var groupDictionary = groups.ToDictionary(group => group.GGUID);

            var recursivelyRequiredGroups = new HashSet<GUID>();
            foreach (var superGroupGuid in permissionObject.DirectSuperGroups)
            {
                IncludeSuperGroupRecursively(recursivelyRequiredGroups, groupDictionary, superGroupGuid);
            }

            // The Select is lazy and follows the HashSet's order, which is unspecified.
            return recursivelyRequiredGroups.Select(groupGuid => groupDictionary[groupGuid]);
        }

        private void IncludeSuperGroupRecursively(HashSet<GUID> includedGroups,
            Dictionary<GUID, GroupObject> groupDictionary, GUID superGroupGuid)
        {
            GroupObject superGroup;
            // A super-group GUID absent from the downloaded groups is skipped along with
            // everything above it.
            if (!groupDictionary.TryGetValue(superGroupGuid, out superGroup))
            {
                return;
            }

            // Add happens before the recursion, and an already included group is not walked
            // again, so shared ancestors and cycles among groups are visited once.
            if (!includedGroups.Add(superGroupGuid))
            {
                return;
            }

            foreach (var furtherSuperGroupGuid in superGroup.DirectSuperGroups)
            {
                IncludeSuperGroupRecursively(includedGroups, groupDictionary, furtherSuperGroupGuid);
            }
        }

        private async Task MergeObjectTypePermissions<T>(PermissionOwnerList<T> permissionOwnerList,
            System.Func<List<ObjectTypeName>, Task<PermissionOwnerList<T>>> getByObjectTypeFunc)
            where T : IPermissionObject
        {
            // There is nothing to merge when the feature is off or the list is null or empty, and
            // no backend call is made in that case.
            if (!_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable ||
                permissionOwnerList == null || !permissionOwnerList.Any())
            {
                return;
            }

            // With a count of one, merges for users, groups and resources never overlap, even when
            // started together by InitializePermissionOwners.
            await _mergeSemaphore.WaitAsync();
            try
            {
                // Every known object type is requested in one call.
                var availableObjectTypes = _objectTypeDefinitionRepository.ObjectTypeNames;
                var objectTypePermissionOwnerList = await getByObjectTypeFunc(availableObjectTypes.ToList());

                var permissionOwnerDictionary =
                    permissionOwnerList.ToDictionary(permissionOwner => permissionOwner.GGUID);
                foreach (var permissionOwner in objectTypePermissionOwnerList)
                {
                    T originalPermissionOwner;
                    // Per-type entries whose GGUID is not in the full list are ignored. Matching
                    // owners are changed in place, so the rights land on the same objects the
                    // cache hands out.
                    if (permissionOwnerDictionary.TryGetValue(permissionOwner.GGUID, out originalPermissionOwner))
                    {
                        originalPermissionOwner.AddRightForObjectType(permissionOwner.ObjectTypePermissions.ToList());
                    }
                }
            }
            finally
            {
                _mergeSemaphore.Release();
            }
        }

        public async Task<IEnumerable<IPermissionObject>> GetAssociatedPermissionObjects(
            IEnumerable<Permission> permissions)
        {
            // Owners are matched on each permission's RightOwnerGguid. Repeated GUIDs collapse in
            // the set, so each owner appears at most once.
            var permissionObjects = await GetAllPermissionObjects();

            var requiredPermissionGuids = new HashSet<GUID>();
            requiredPermissionGuids.AddRange(permissions.Select(p => p.RightOwnerGguid));

            // Evaluated lazily, over the list built by GetAllPermissionObjects.
            return permissionObjects.Where(p => requiredPermissionGuids.Contains(p.GGUID));
        }

        /// <summary>
        /// Picks the users, groups and resources with the given GUIDs.
        /// </summary>
        public async Task<IEnumerable<IPermissionObject>> GetAssociatedPermissionObjects(IEnumerable<GUID> permissionOwnerGuids)
        {
            var permissionObjects = await GetAllPermissionObjects();

            var requiredPermissionGuids = new HashSet<GUID>();
            requiredPermissionGuids.AddRange(permissionOwnerGuids);

            return permissionObjects.Where(p => requiredPermissionGuids.Contains(p.GGUID));
        }

        // The same lists for the callers that take them as plain sequences.
        async Task<IEnumerable<UserObject>> IDataPermissionOwnerRepository.GetAllUsers() => await GetAllUsers();

        async Task<IEnumerable<UserObject>> IDataPermissionOwnerRepository.GetAccessibleUsers(ObjectTypeName objectTypeName) => await GetAccessibleUsers(objectTypeName);

        async Task<IEnumerable<GroupObject>> IDataPermissionOwnerRepository.GetAllGroups() => await GetAllGroups();

        async Task<IEnumerable<GroupObject>> IDataPermissionOwnerRepository.GetAccessibleGroups(ObjectTypeName objectTypeName) => await GetAccessibleGroups(objectTypeName);

        async Task<IEnumerable<ResourceObject>> IDataPermissionOwnerRepository.GetAllResources() => await GetAllResources();

        async Task<IEnumerable<ResourceObject>> IDataPermissionOwnerRepository.GetAccessibleResources(ObjectTypeName objectTypeName) => await GetAccessibleResources(objectTypeName);

        /// <summary>
        /// The three lists are awaited one after another rather than together.
        /// </summary>
        private async Task<IList<IPermissionObject>> GetAllPermissionObjects()
        {
            var users = await GetAllUsers();
            var groups = await GetAllGroups();
            var resources = await GetAllResources();

            // The combined list keeps users first, then groups, then resources.
            return users.Select(user => user as IPermissionObject)
                .Concat(groups.Select(group => group as IPermissionObject))
                .Concat(resources.Select(resource => resource as IPermissionObject))
                .ToList();
        }
    }
}
