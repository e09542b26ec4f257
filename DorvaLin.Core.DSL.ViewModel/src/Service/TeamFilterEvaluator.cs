/*
 * Narrows a sequence of data objects to those holding a permission whose owner GUID is in a
 * computed set, optionally also requiring a role. FilterDataObjects substitutes a default filter
 * for null, converts its username entries against all users, and collects GUIDs through
 * GetPermissionOwnersFromTeamFilter. That set covers the current user, a public marker, externally
 * accessible owners and the owners listed by oid, plus the groups of the current user and of the
 * listed owners. The result is filtered lazily against that precomputed set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public class TeamFilterEvaluator : ITeamFilterEvaluator
    {
        private readonly ISession _session;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly ITeamFilterFactory _teamFilterFactory;
        private readonly IDefaultRoleProvider _defaultRoleProvider;

        public TeamFilterEvaluator(ISession session, IPermissionOwnerRepository permissionOwnerRepository, ITeamFilterFactory teamFilterFactory, IDefaultRoleProvider defaultRoleProvider)
        {
            _session = session;
            _permissionOwnerRepository = permissionOwnerRepository;
            _teamFilterFactory = teamFilterFactory;
            _defaultRoleProvider = defaultRoleProvider;
        }

        public async Task<IEnumerable<IDataObject>> FilterDataObjects(ObjectTypeName objectTypeName, IEnumerable<IDataObject> dataObjects, TeamFilter teamFilter)
        {
            if (teamFilter == null)
            {
                teamFilter = _teamFilterFactory.CreateDefault(objectTypeName, false);
            }

            var originalTeamFilter = teamFilter;
            var allUsers = await _permissionOwnerRepository.GetAllUsers();
            // Everything below works on the converted filter returned here, not on the one that
            // was passed in.
            teamFilter = originalTeamFilter.CloneAndConvertUsernameEntries(allUsers);

            var includedPermissionOwnerGuids = await GetPermissionOwnersFromTeamFilter(objectTypeName, teamFilter);

            // A null role means any permission from an included owner matches; otherwise the
            // permission must also carry the object type's default role.
            string role = null;
            if (teamFilter.UseDefaultObjectTypeRole)
            {
                role = _defaultRoleProvider.GetDefaultRoleName(objectTypeName);
            }

            // Where is deferred: DataObjectMatchesFilter runs only when the caller enumerates, and
            // again on every enumeration, while the GUID set is already fixed.
            return dataObjects.Where(
                dataObject =>
                    DataObjectMatchesFilter(dataObject, includedPermissionOwnerGuids, role));
        }

        /// <summary>
        /// Each system-entry check also fires for an empty filter, so an empty filter includes the
        /// current user and their groups, the public GUID and, if user-sensitive, externally
        /// accessible owners. A filter holding only PublicRecords adds just the public GUID plus
        /// any listed owners; the HashSet collapses duplicates.
        /// </summary>
        private async Task<HashSet<GUID>> GetPermissionOwnersFromTeamFilter(ObjectTypeName objectTypeName, TeamFilter teamFilter)
        {
            var result = new HashSet<GUID>();

            // Use an empty filter today for Default Group Access, i.e. get all
            if ((!teamFilter.Any()) || teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser))
            {
                result.Add(_session.CurrentUser.GGUID);
                result.AddRange(await ResolveSuperGroupGuids(new[] { _session.CurrentUser }));
            }

            if (((!teamFilter.Any()) || teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.PublicRecords)))
            {
                result.Add(LorleRix.Backend.Services.Permission.BackendPermissionConstants.AllPublicUserGuid);
            }

            if ((!teamFilter.Any()) || teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.ExternalAccess))
            {
                // External owners are added only for user-sensitive filters, even when the
                // ExternalAccess entry is present.
                if (teamFilter.IsUserSensitive)
                {
                    result.AddRange(await GetExternalAccessiblePermissionOwnerGuids(objectTypeName));
                }
            }

            // ToArray materialises the lazy lookup so Any, Select and ResolveSuperGroupGuids don't
            // each repeat the oid search.
            var includedPermissionOwners = (await GetIncludedPermissionOwners(teamFilter)).ToArray();
            if (includedPermissionOwners.Any())
            {
                result.AddRange(includedPermissionOwners.Select(permissionOwner => permissionOwner.GGUID));
                result.AddRange(await ResolveSuperGroupGuids(includedPermissionOwners));
            }

            return result;
        }

        /// <summary>
        /// Returns on the first permission whose owner is included and that satisfies the role
        /// rule; an object with no permissions never matches.
        /// </summary>
        private bool DataObjectMatchesFilter(IDataObject dataObject, HashSet<GUID> includedPermissionOwnerGuids, string role)
        {
            foreach (var permission in dataObject.Permissions)
            {
                if (includedPermissionOwnerGuids.Contains(permission.RightOwnerGguid))
                {
                    if (string.IsNullOrEmpty(role) || permission.HasRole(role))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Makes one sequential repository call per owner; duplicate group GUIDs are kept here and
        /// removed by the caller's HashSet.
        /// </summary>
        private async Task<IEnumerable<GUID>> ResolveSuperGroupGuids(IEnumerable<IPermissionObject> permissionOwners)
        {
            var superGroupGuidList = new List<GUID>();
            foreach (var permissionOwner in permissionOwners)
            {
                var permissionOwnerGroups = await _permissionOwnerRepository.GetAllGroupsForPermissionOwner(permissionOwner);
                superGroupGuidList.AddRange(permissionOwnerGroups.Select(group => @group.GGUID));
            }

            return superGroupGuidList;
        }

        /// <summary>
        /// All owners are loaded only when the filter lists at least one oid; oids that match no
        /// owner are dropped, and the returned sequence stays lazy.
        /// </summary>
        private async Task<IEnumerable<IPermissionObject>> GetIncludedPermissionOwners(TeamFilter teamFilter)
        {
            if (teamFilter.GetPermissionOwnerOids().Any())
            {
                var allPermissionOwners = await GetAllPermissionOwners();
                return teamFilter
                    .GetPermissionOwnerOids()
                    .Select(oid => FindPermissionOwnerByOid(oid, allPermissionOwners))
                    .Where(permissionOwner => permissionOwner != null);
            }

            return Enumerable.Empty<IPermissionObject>();
        }

        private async Task<IEnumerable<GUID>> GetExternalAccessiblePermissionOwnerGuids(ObjectTypeName objectTypeName)
        {
            var permissionOwners = await GetPermissionOwnersForObjectTypeName(objectTypeName);
            return permissionOwners.Select(permissionOwner => permissionOwner.GGUID);
        }

        private IPermissionObject FindPermissionOwnerByOid(int oid, IEnumerable<IPermissionObject> allPermissionOwners)
        {
            if (oid == 0)
            {
                // Unfortunately the backend sometimes transmits 0 as an Oid value instead of a User object.
                // We convert it here to be a User with an Oid == 0 (the typical super user)
                return new UserObject
                    {
                        Oid = 0,
                        GGUID = LorleRix.Backend.Services.Permission.BackendPermissionConstants.AllPublicUserGuid
                    };
            }

            // Linear search where the first match wins, so if a user, group and resource share an
            // oid, the users-then-groups-then-resources order decides which is returned.
            return allPermissionOwners.FirstOrDefault(owner => (owner.Oid == oid));
        }

        private async Task<IEnumerable<IPermissionObject>> GetAllPermissionOwners()
        {
            var users = await _permissionOwnerRepository.GetAllUsers();
            var groups = await _permissionOwnerRepository.GetAllGroups();
            var resources = await _permissionOwnerRepository.GetAllResources();

            // The cast lets users be concatenated with groups and resources as one
            // IPermissionObject sequence, in the order FindPermissionOwnerByOid relies on.
            return users.Select(user => (IPermissionObject)user)
                .Concat(groups)
                .Concat(resources);
        }

        /// <summary>
        /// Same shape as GetAllPermissionOwners, limited to owners the repository reports as
        /// accessible for this object type.
        /// </summary>
        private async Task<IEnumerable<IPermissionObject>> GetPermissionOwnersForObjectTypeName(ObjectTypeName objectTypeName)
        {
            var users = await _permissionOwnerRepository.GetAccessibleUsers(objectTypeName);
            var groups = await _permissionOwnerRepository.GetAccessibleGroups(objectTypeName);
            var resources = await _permissionOwnerRepository.GetAccessibleResources(objectTypeName);

            return users.Select(user => (IPermissionObject)user)
                .Concat(groups)
                .Concat(resources);
        }
    }
}
