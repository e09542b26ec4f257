/*
 * Turns a team filter into a comma-separated list of distinct user oids, resolving the
 * LoggedInUser system entry to the current session user, and adds the role id in quotes after a
 * semicolon when the filter has a role. BuildTeamFilterString gives the same result as Serialize.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.Serializers
{
    /// <summary>
    /// Serializes a team filter as distinct user oids, optionally followed by ";'roleId'".
    /// Also the team filter string builder of the older REST calls (026), which the older shell registers.
    /// </summary>
    public class OpenTeamFilterSerializer : ITeamFilterSerializer, LorleRix.Backend.Rest.Common.Util.ITeamFilterStringBuilder
    {
        private readonly IBackendSession _backendSession;
 
        public OpenTeamFilterSerializer(IBackendSession backendSession)
        {
            _backendSession = backendSession;
        }
 
        public string Serialize(TeamFilter teamFilter)
        {
            // Null or empty filters give an empty string.
            if (teamFilter?.IsEmpty ?? true)
            {
                return string.Empty;
            }
 
            IEnumerable<string> entryStrings = GetTeamFilterEntryStrings(teamFilter);
 
            string serializedTeamFilterEntries = string.Join(",", entryStrings);
 
            serializedTeamFilterEntries = AppendRoleIfNeeded(teamFilter, serializedTeamFilterEntries);
 
            return serializedTeamFilterEntries;
        }

        public string BuildTeamFilterString(TeamFilter teamFilter)
        {
            return Serialize(teamFilter);
        }
 
        private IEnumerable<string> GetTeamFilterEntryStrings(TeamFilter teamFilter)
        {
            var entryStrings = new List<string>();
 
            // ExternalAccess with no permission owners yields no entries, so Serialize returns an
            // empty string and no role is appended.
            if (teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.ExternalAccess)
                && !teamFilter.ContainsAnyPermissionOwners())
            {
                return entryStrings;
            }
 
            if (teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser))
            {
                // The current user's oid is added first, ahead of the explicit owners; no other
                // system entry is checked here.
                int currentUserOid = _backendSession.Metadata.CurrentUser.Oid;
 
                entryStrings.Add(ConvertOidToString(currentUserOid));
            }
 
            IEnumerable<string> permissionOwnerOidStrings = teamFilter.GetPermissionOwnerOids().Select(ConvertOidToString);
            entryStrings.AddRange(permissionOwnerOidStrings);
 
            // Distinct drops an oid that appears both as the current user and as an explicit
            // owner.
            return entryStrings.Distinct();
        }
 
        private string ConvertOidToString(int oid)
        {
            return oid.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
 
        private string AppendRoleIfNeeded(TeamFilter teamFilter, string teamFilterString)
        {
            // The role is only added to a non-empty list; oids 5 and 7 with role id R give
            // "5,7;'R'".
            if (string.IsNullOrEmpty(teamFilterString) || teamFilter.Role.IsEmpty)
            {
                return teamFilterString;
            }
 
            return $"{teamFilterString};\'{teamFilter.Role.Id}\'";
        }
    }
}
