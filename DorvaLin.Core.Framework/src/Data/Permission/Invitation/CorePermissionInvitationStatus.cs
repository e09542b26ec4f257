namespace DorvaLin.Core.Framework.Data.Permission.Invitation
{
    /// <summary>
    /// Participant status on an invitation; Unknown covers unmapped values.
    /// </summary>
    public enum CorePermissionInvitationStatus
    {
        Unknown,
        Organizer,
        Accepted,
        Tentative,
        Declined,
        NoResponse,
        Uninvited,

        /// <summary>
        /// Names of another version's states that 017's permission lists still sort or filter by, with no
        /// counterpart above (the backend conversion produces none of them).
        /// </summary>
        TimedOut,
        Reminded,
        ForwardedToAdditionalUsers,
        Blocked
    }
}
