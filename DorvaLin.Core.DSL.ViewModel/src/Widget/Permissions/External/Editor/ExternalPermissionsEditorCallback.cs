/*
 * Declares a callback taking an invitation status plus read-only lists of added email addresses,
 * added internal owners and removed entries, and returning a bool.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor
{
    public delegate bool ExternalPermissionsEditorCallback(CorePermissionInvitationStatus invitationStatus, 
        IReadOnlyList<ExternalPermissionEditorAddedEmailAddress> addedEmailAddresses,
        IReadOnlyList<ICorePermissionOwner> addedInternalOwners, 
        IReadOnlyList<ICoreExternalPermissionEntry> removedEntries);
}
