using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
    /// <summary>
    /// Delegate that opens an editor.
    /// A title can be provided.
    /// Invitation status and permission entries, which are included in the editor, are required.
    /// Returns when the user has navigated away from the editor and/or switched back to this page. 
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="invitationStatus">Invitation status</param>
    /// <param name="permissionEntries">Permission entries to display and edit</param>
    /// <returns></returns>
    public delegate Task ExternalPermissionOpenEditorAction(
        string title, 
        CorePermissionInvitationStatus invitationStatus, 
        IReadOnlyList<ICoreExternalPermissionEntry> permissionEntries);
}
