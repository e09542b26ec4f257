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
        Uninvited
    }
}
