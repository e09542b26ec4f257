/*
 * Builds the evaluator that decides which permission owners' records a team filter lets through
 * for one object type. Unknown or non-user-sensitive types get a shared evaluator that does no
 * filtering. For user-sensitive types, a missing filter becomes the all-accessible filter,
 * username entries are converted against the full user list, and owner GUIDs are gathered from the
 * filter's system entries and explicit oids, together with the groups those owners belong to. That
 * GUID set and the filter's role form a UserSensitiveTeamFilterEvaluator.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Storage.Common.Filtering;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;
using ITeamFilterEvaluator = DorvaLin.Core.Storage.Common.Filtering.ITeamFilterEvaluator;

namespace DorvaLin.Core.Framework.Data.Team
{
    internal class TeamFilterEvaluatorFactory : ITeamFilterEvaluatorFactory
    {
        private readonly ISession _session;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly ITeamFilterFactory _teamFilterFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Created once per factory and handed out for every unknown or non-user-sensitive type, so
        /// callers may receive the same instance.
        /// </summary>
        private readonly ITeamFilterEvaluator _nonFilteringTeamFilterEvaluator = new NonFilteringTeamFilterEvaluator();

        public TeamFilterEvaluatorFactory(ISession session, IPermissionOwnerRepository permissionOwnerRepository, ITeamFilterFactory teamFilterFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _session = session;
            _permissionOwnerRepository = permissionOwnerRepository;
            _teamFilterFactory = teamFilterFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public async Task<ITeamFilterEvaluator> CreateAsync(ObjectTypeName objectTypeName, TeamFilter teamFilter)
        {
            // An object type with no definition is treated like one that is not user-sensitive.
            // Thanks to the short-circuit, objectTypeDefinition is read only after a successful
            // lookup.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDefinition) ||
                !objectTypeDefinition.IsUserSensitive)
                return _nonFilteringTeamFilterEvaluator;

            if (teamFilter == null)
            {
                // A null filter is replaced by the all-accessible filter for this type, so the
                // rest of the method never sees null.
                teamFilter = _teamFilterFactory.CreateAllAccessible(objectTypeName);
            }

            var users = await _permissionOwnerRepository.GetAllUsers();
            // From here on, the converted filter is used both to collect owners and to supply the
            // evaluator's Role.
            teamFilter = teamFilter.CloneAndConvertUsernameEntries(users);

            return new UserSensitiveTeamFilterEvaluator(await GetPermissionOwnersFromTeamFilterAsync(objectTypeName, teamFilter), teamFilter.Role);
        }

        private async Task<HashSet<GUID>> GetPermissionOwnersFromTeamFilterAsync(ObjectTypeName objectTypeName, TeamFilter teamFilter)
        {
            // A HashSet merges an owner that arrives by more than one route, such as the session
            // user picked both by LoggedInUser and by oid.
            var permissionOwnerGuids = new HashSet<GUID>();

            // A filter with no entries behaves as if all three system entries were set: session
            // user, all-public owner and externally accessible owners are all added.
            if (!teamFilter.Any() || teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser))
            {
                permissionOwnerGuids.Add(_session.Owner.Guid);
                var users = await _permissionOwnerRepository.GetAllUsers();
                // The session owner is matched by GUID against each user's GGUID, so that user's
                // groups can be resolved below.
                var user = users.FirstOrDefault(p => _session.Owner.Guid.Equals(p.GGUID));

                permissionOwnerGuids.AddRange(await ResolveSuperGroupGuids(new IPermissionObject[] { user }));
            }

            if (!teamFilter.Any() || teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.PublicRecords))
            {
                // PublicRecords adds only the all-public owner. The session user comes in only
                // through LoggedInUser or an empty filter.
                permissionOwnerGuids.Add(BackendPermissionConstants.AllPublicUserGuid);
            }

            if (!teamFilter.Any() || teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.ExternalAccess))
            {
                permissionOwnerGuids.AddRange(await GetExternalAccessiblePermissionOwnerGuids(objectTypeName));
            }

            // ToArray runs the lazy oid lookup once; otherwise Any and both AddRange calls would
            // each repeat it.
            var includedPermissionOwners = (await GetIncludedPermissionOwners(teamFilter)).ToArray();
            if (includedPermissionOwners.Any())
            {
                permissionOwnerGuids.AddRange(includedPermissionOwners.Select(permissionOwner => permissionOwner.GGUID));
                permissionOwnerGuids.AddRange(await ResolveSuperGroupGuids(includedPermissionOwners));
            }

            return permissionOwnerGuids;
        }

        /// <summary>
        /// Makes one repository call per owner, awaited in turn. GUIDs shared between owners appear
        /// more than once here and are merged by the caller's HashSet.
        /// </summary>
        private async Task<IEnumerable<GUID>> ResolveSuperGroupGuids(IEnumerable<IPermissionObject> permissionOwners)
        {
            var result = new List<GUID>();
            foreach (var permissionOwner in permissionOwners)
            {
                var superGroups = await _permissionOwnerRepository.GetAllGroupsForPermissionOwner(permissionOwner);

                result.AddRange(superGroups.Select(group => group.GGUID));
            }

            return result;
        }

        private async Task<IEnumerable<IPermissionObject>> GetIncludedPermissionOwners(TeamFilter teamFilter)
        {
            // Skips loading every user, group and resource when the filter names no oids.
            if (teamFilter.GetPermissionOwnerOids().Any())
            {
                var allPermissionOwners = await GetAllPermissionOwners();
                // Oids that match no owner are dropped. Oid 0 never yields null, because it is
                // mapped to the public owner.
                return teamFilter.GetPermissionOwnerOids().Select(oid => FindPermissionOwnerByOid(oid, allPermissionOwners)).Where(permissionOwner => permissionOwner != null);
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
            // Oid 0 becomes a synthetic public owner without any lookup, so it contributes the
            // same GUID that PublicRecords adds. For example, oids {0, 42} give the all-public
            // GUID plus owner 42's GUID, if 42 exists.
            if (oid == 0)
                return new UserObject { Oid = 0, GGUID = BackendPermissionConstants.AllPublicUserGuid };
            return allPermissionOwners.FirstOrDefault(owner => owner.Oid == oid);
        }

        private async Task<IEnumerable<IPermissionObject>> GetAllPermissionOwners()
        {
            // Users come first, then groups, then resources, so an oid shared across kinds
            // resolves to the first match in that order.
            return (await _permissionOwnerRepository.GetAllUsers()).Select(user => user as IPermissionObject)
                .Concat((await _permissionOwnerRepository.GetAllGroups()))
                .Concat(await _permissionOwnerRepository.GetAllResources());
        }

        private async Task<IEnumerable<IPermissionObject>> GetPermissionOwnersForObjectTypeName(ObjectTypeName objectTypeName)
        {
            // Unlike GetAllPermissionOwners, this collects only the owners the repository reports
            // as accessible for this object type.
            return (await _permissionOwnerRepository.GetAccessibleUsers(objectTypeName)).Select(user => user as IPermissionObject)
                .Concat((await _permissionOwnerRepository.GetAccessibleGroups(objectTypeName))).Concat(await _permissionOwnerRepository.GetAccessibleResources(objectTypeName));
        }
    }
}
