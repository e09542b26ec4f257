/*
 * Holds a record's sync access right, its external owners, its iCal UID and its organizer flags as
 * values fixed at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The sync (calendar invitation) rights of a record and its external owners.
    /// </summary>
    [JsonConverter(typeof(SyncPermissionConverter))]
    public class SyncPermission
    {
        public PermissionRight AccessRight { get; }

        public IReadOnlyList<SyncPermissionOwner> ExternalOwners { get; }

        /// <summary>
        /// The same owners seen through the ISyncPermissionOwner interface.
        /// </summary>
        public IEnumerable<ISyncPermissionOwner> SyncPermissionOwner => ExternalOwners;

        public string ICalUid { get; }

        public bool IsOrganizer { get; }

        public bool IsParticipantEditingAllowed { get; }

        public SyncPermission(PermissionRight accessRight, IEnumerable<SyncPermissionOwner> externalOwners, string iCalUid, bool isOrganizer, bool isParticipantEditingAllowed)
        {
            AccessRight = accessRight;
            // A null owner sequence becomes an empty array, and the copy keeps later changes to
            // the caller's sequence out.
            ExternalOwners = (externalOwners ?? Enumerable.Empty<SyncPermissionOwner>()).ToArray();
            ICalUid = iCalUid;
            IsOrganizer = isOrganizer;
            IsParticipantEditingAllowed = isParticipantEditingAllowed;
        }
    }
}
