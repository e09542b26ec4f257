/*
 * Wraps one possible reply to a permission invitation as a bindable button item. The caption and
 * icon key are worked out from the stored response on every read, and the command runs whatever
 * callback the owner supplied. Accept and Decline each map to their own caption and icon; any
 * other response value gives an empty caption and no icon.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Permission.Invitation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Invitation
{
public class InternalPermissionInvitationResponseActionViewModel : BaseViewModel
{
    private readonly CorePermissionInvitationResponse _invitationResponse;

    public string Caption => GetCaption();
    public string Icon => GetIcon();

    public IAsyncCommand ExecuteCommand { get; }

    public InternalPermissionInvitationResponseActionViewModel(CorePermissionInvitationResponse response,
        Func<Task> onItemSelected)
    {
        _invitationResponse = response;
        // The item does not send the response itself; pressing it only awaits the owner's
        // callback, so all saving and error handling lives in the caller.
        ExecuteCommand = new AsyncCommand(onItemSelected);
    }

    private string GetCaption()
    {
        switch (_invitationResponse)
        {
            case CorePermissionInvitationResponse.Accept:
                return Strings.PermissionInvitationStatusAcceptedListTitle;
            case CorePermissionInvitationResponse.Decline:
                return Strings.PermissionInvitationStatusDeclinedListTitle;
            default:
                // An unmapped response still yields a non-null caption, so bindings get an empty
                // string rather than null.
                return string.Empty;
        }
    }

    private string GetIcon()
    {
        switch (_invitationResponse)
        {
            case CorePermissionInvitationResponse.Accept:
                return "permission_respond_accept";
            case CorePermissionInvitationResponse.Decline:
                return "permission_respond_decline";
            default:
                // Unlike the caption, the icon falls back to null, which leaves the icon unset for
                // unmapped responses.
                return null;
        }
    }
}
}
