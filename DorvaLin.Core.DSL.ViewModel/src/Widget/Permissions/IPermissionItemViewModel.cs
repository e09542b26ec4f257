/*
 * Declares a permission list item that exposes a nullable invitation status and an icon string for
 * it.
 */
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public interface IPermissionItemViewModel : IListItemViewModel
    {
        CorePermissionInvitationStatus? InvitationStatus { get; }

        string InvitationStatusIcon { get; }
    }
}
