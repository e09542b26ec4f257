/*
 * Creates a sync permission owner of type User and sets its Guid after the base constructor runs.
 * It can take a display name, email, invitation status and required flag, or only the GUID.
 */
namespace LorleRix.DomainEntity
{
    public class InternalSyncPermissionOwner : SyncPermissionOwner
    {
        public InternalSyncPermissionOwner(GUID guid, string displayName, 
                                           string emailAddress, InvitationStatus invitationStatus, 
                                           bool isRequired)
            : base(SyncPermissionOwnerType.User, displayName, emailAddress, invitationStatus, isRequired)
        {
            Guid = guid;
        }

        public InternalSyncPermissionOwner(GUID guid)
            : base(SyncPermissionOwnerType.User)
        {
            Guid = guid;
        }
    }
}
