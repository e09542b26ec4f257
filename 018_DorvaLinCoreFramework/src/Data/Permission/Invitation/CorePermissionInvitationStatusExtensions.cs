using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Invitation
{
    /// <summary>
    /// Converts client invitation states to backend values; the two methods differ only for
    /// responses the user gave themselves.
    /// </summary>
    internal static class CorePermissionInvitationStatusExtensions
    {
        /// <summary>
        /// Uninvited maps to NotRequired and NoResponse to Requested; Unknown and any unlisted
        /// value become None.
        /// </summary>
        public static InvitationStatus ToBackendInvitationStatus(this CorePermissionInvitationStatus invitationStatus)
        {
            switch (invitationStatus)
            {
                case CorePermissionInvitationStatus.Uninvited:
                    return InvitationStatus.NotRequired;
                case CorePermissionInvitationStatus.Declined:
                    return InvitationStatus.Declined;
                case CorePermissionInvitationStatus.NoResponse:
                    return InvitationStatus.Requested;
                case CorePermissionInvitationStatus.Tentative:
                    return InvitationStatus.Tentative;
                case CorePermissionInvitationStatus.Accepted:
                    return InvitationStatus.Accepted;
                case CorePermissionInvitationStatus.Organizer:
                    return InvitationStatus.Organizer;
                default:
                    return InvitationStatus.None;
            }
        }

        /// <summary>
        /// Accepted, Declined and Tentative become their User-prefixed variants; every other state
        /// falls through to the plain mapping.
        /// </summary>
        public static InvitationStatus ToBackendUserInvitationStatus(this CorePermissionInvitationStatus invitationStatus)
        {
            switch (invitationStatus)
            {
                case CorePermissionInvitationStatus.Accepted:
                    return InvitationStatus.UserAccepted;
                case CorePermissionInvitationStatus.Declined:
                    return InvitationStatus.UserDeclined;
                case CorePermissionInvitationStatus.Tentative:
                    return InvitationStatus.UserTentative;
                default:
                    return invitationStatus.ToBackendInvitationStatus();
            }
        }
    }
}
