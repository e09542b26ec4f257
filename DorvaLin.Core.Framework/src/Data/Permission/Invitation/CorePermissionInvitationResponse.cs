/*
 * The two answers to a permission invitation: accept or decline.
 */
namespace DorvaLin.Core.Framework.Data.Permission.Invitation
{
    public enum CorePermissionInvitationResponse
    {
        Accept,
        Decline
    }
}
