/*
 * Translates core invitation statuses back into backend statuses. A second variant picks the
 * User-prefixed backend values for the three answer statuses and defers to the plain mapping for
 * the rest.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Invitation
{
    internal static class CorePermissionInvitationStatusExtensions
    {
        /// <summary>
        /// Uninvited maps to Uninvite and NoResponse to NoResponseReceived; Unknown and any
        /// unlisted value become Unknown.
        /// </summary>
        public static InvitationStatus ToBackendInvitationStatus(this CorePermissionInvitationStatus invitationStatus)
        {
            switch (invitationStatus)
            {
                case CorePermissionInvitationStatus.Uninvited:
                    return InvitationStatus.Uninvite;
                case CorePermissionInvitationStatus.Declined:
                    return InvitationStatus.Decline;
                case CorePermissionInvitationStatus.NoResponse:
                    return InvitationStatus.NoResponseReceived;
                case CorePermissionInvitationStatus.Tentative:
                    return InvitationStatus.Tentative;
                case CorePermissionInvitationStatus.Accepted:
                    return InvitationStatus.Accept;
                case CorePermissionInvitationStatus.Organizer:
                    return InvitationStatus.Organizer;
                default:
                    return InvitationStatus.Unknown;
            }
        }

        /// <summary>
        /// Only Accepted, Declined and Tentative have User-prefixed forms, so Accepted gives
        /// UserAccept while Organizer falls through to the plain mapping and stays Organizer.
        /// Reading UserAccept back through the entry's conversion yields Accepted, so a round trip
        /// through the core status loses which backend form it came from.
        /// </summary>
        public static InvitationStatus ToBackendUserInvitationStatus(this CorePermissionInvitationStatus invitationStatus)
        {
            switch (invitationStatus)
            {
                case CorePermissionInvitationStatus.Accepted:
                    return InvitationStatus.UserAccept;
                case CorePermissionInvitationStatus.Declined:
                    return InvitationStatus.UserDecline;
                case CorePermissionInvitationStatus.Tentative:
                    return InvitationStatus.UserTentative;
                default:
                    return invitationStatus.ToBackendInvitationStatus();
            }
        }
    }
}
