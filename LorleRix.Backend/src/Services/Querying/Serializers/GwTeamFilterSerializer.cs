/*
 * Turns a team filter into a comma-separated string: entries by oid become the oid in invariant
 * digits, and system entries become fixed keywords. Entries that map to nothing are dropped and
 * duplicates removed before joining.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
 
namespace LorleRix.Backend.Services.Querying.Serializers
{
    /// <summary>
    /// Serializes a team filter as a comma list of user oids and system-entry keywords, e.g.
    /// "12,ZALDETORLoggedInUser".
    /// </summary>
    public class GwTeamFilterSerializer : ITeamFilterSerializer
    {
        public string Serialize(TeamFilter teamFilter)
        {
            // A null or empty filter gives an empty string rather than null.
            if (teamFilter == null
                || teamFilter.IsEmpty)
            {
                return string.Empty;
            }
 
            // Null or empty entry strings are filtered out, and Distinct keeps the first
            // occurrence in order; entries oid 12, oid 12 and LoggedInUser give
            // "12,ZALDETORLoggedInUser".
            IEnumerable<string> entriesStrings = teamFilter
                .Select(GetTeamFilterEntryString)
                .Where(entryString => !string.IsNullOrEmpty(entryString))
                .Distinct();
 
            return string.Join(",", entriesStrings);
        }
 
        private string GetTeamFilterEntryString(TeamFilterEntry entry)
        {
            switch (entry.EntryType)
            {
                case TeamFilterEntryType.ByOid:
                    return GetTeamFilterEntryStringForUser(entry.Oid);

                case TeamFilterEntryType.SystemEntry:
                    // A system entry without a value yields null and is skipped by Serialize.
                    return entry.SystemEntry.HasValue
                               ? GetTeamFilterEntryStringForSystemEntry(entry.SystemEntry.Value)
                               : null;

                default:
                    return null;
            }
        }
 
        private string GetTeamFilterEntryStringForUser(int permissionOwnerOid)
        {
            // Invariant culture keeps the digits free of locale-specific formatting.
            return permissionOwnerOid.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
 
        private string GetTeamFilterEntryStringForSystemEntry(TeamFilterSystemEntry systemEntry)
        {
            switch (systemEntry)
            {
                case TeamFilterSystemEntry.LoggedInUser:
                    return "ZALDETORLoggedInUser";
                case TeamFilterSystemEntry.ExternalAccess:
                    return "ZALDETORExternalAccess";
                case TeamFilterSystemEntry.PublicRecords:
                    return "ZALDETORPublicRecords";
                default:
                    // Any other system entry value yields null and so adds nothing to the result.
                    return null;
            }
        }
    }
}
