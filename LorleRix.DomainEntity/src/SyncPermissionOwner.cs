/*
 * Describes one owner of a sync permission. The constructors chain from the full form down to the
 * one that fixes Type, so each sets Type first and the fuller ones add the rest.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// An owner (user, external address or e-mail) of a sync permission with its invitation status.
    /// </summary>
    [JsonConverter(typeof(SyncPermissionOwnerConverter))]
    public class SyncPermissionOwner : ISyncPermissionOwner
    {
        /// <summary>
        /// Protected setter: besides the first constructor, only derived classes can set it, and
        /// otherwise it keeps GUID's default.
        /// </summary>
        public GUID Guid { get; protected set; }

        public SyncPermissionOwnerType Type { get; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public InvitationStatus InvitationStatus { get; set; }

        public bool IsRequired { get; set; }

        public SyncPermissionOwner(GUID guid, SyncPermissionOwnerType type, string displayName, string emailAddress, InvitationStatus invitationStatus, bool isRequired)
            : this(type, displayName, emailAddress, invitationStatus, isRequired)
        {
            // Set after the chained constructors have run.
            Guid = guid;
        }

        public SyncPermissionOwner(SyncPermissionOwnerType type, string displayName, string emailAddress, InvitationStatus invitationStatus, bool isRequired)
            : this(type)
        {
            DisplayName = displayName;
            EmailAddress = emailAddress;
            InvitationStatus = invitationStatus;
            IsRequired = isRequired;
        }

        public SyncPermissionOwner(SyncPermissionOwnerType type)
        {
            Type = type;
        }
    }
}
