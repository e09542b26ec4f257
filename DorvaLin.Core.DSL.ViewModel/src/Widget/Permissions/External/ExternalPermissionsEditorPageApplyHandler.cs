using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
    /// <summary>
    /// Will be called when the editor page should be applied (which probably means saving)
    /// </summary>
    /// <param name="invitationStatus">Current invitation status</param>
    /// <param name="addedEmailAddresses">List of email addresses that have been added</param>
    /// <param name="removedEntries">List of permission entries that have been deleted.</param>
    public delegate void ExternalPermissionsEditorPageApplyHandler(
        CorePermissionInvitationStatus invitationStatus, 
        IReadOnlyList<string> addedEmailAddresses,
        IReadOnlyList<ICoreExternalPermissionEntry> removedEntries);
}
