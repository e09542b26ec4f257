using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.External {
    /// <summary>External permissions are permissions that are resolved against external accounts (code mail accounts, Google contacts, ...).</summary>
    public interface ICoreExternalPermissionHandler {
        /// <summary>
        /// False when the record has no external permissions.
        /// </summary>
        bool Available { get; }

        /// <summary>
        /// When true, these entries are used instead of the direct ones.
        /// </summary>
        bool ReplacesDirectPermissions { get; }
        /// <summary>
        /// When true, the record must be saved as a sync record.
        /// </summary>
        bool RequiresSavingAsSyncRecord { get; }

        internal CoreDataObjectWritabilityOverride DataObjectWritabilityOverride { get; }
        internal CoreExternalPermissionKind Kind { get; }

        bool Editable { get; }
        /// <summary>
        /// The entry for the organizer, kept apart from Entries.
        /// </summary>
        ICoreExternalPermissionEntry Organizer { get; }
        IReadOnlyList<ICoreExternalPermissionEntry> Entries { get; }
        ICorePermissionOwnerCollection AvailableInternalOwners { get; }

        /// <returns>True if the external permission was added; otherwise, false.</returns>
        /// <remarks>
        /// Pass <code>null</code> as the <paramref name="addressGuid" /> if the <paramref name="displayName"/> and <paramref name="emailAddress"/>
        /// if the user does not already exist on the remote GWS/OXS instance.
        /// </remarks>
        bool Set( string displayName, string emailAddress, CorePermissionInvitationStatus invitationStatus, GUID addressGuid = null );
        /// <returns>True if the external permission was added; otherwise, false.</returns>
        bool Set( ICorePermissionOwner permissionOwner, CorePermissionInvitationStatus invitationStatus );

        /// <summary>
        /// Ask this before Remove; some entries cannot be removed.
        /// </summary>
        bool CanRemove( ICoreExternalPermissionEntry entry );
        bool Remove( ICoreExternalPermissionEntry entry );

        event System.EventHandler Changed;

        /// <summary>
        /// Internal save hooks; OnBeforeSaveAsync runs before the record is saved and
        /// OnAfterSaveAsync after it.
        /// </summary>
        internal Task OnBeforeSaveAsync();
        internal Task OnAfterSaveAsync();
    }
}
