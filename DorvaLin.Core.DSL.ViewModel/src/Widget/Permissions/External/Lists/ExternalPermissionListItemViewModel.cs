/*
 * Turns one external permission entry into a read-only list row. The caption and invitation status
 * read through to the entry on each access. The description, owner icon and status icon are
 * computed once in the constructor, so they keep the values from construction time. Rows report
 * themselves as neither selectable nor navigating forward.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    public class ExternalPermissionListItemViewModel : BaseViewModel, IPermissionItemViewModel, IListItemViewModel
    {
        /// <summary>
        /// The wrapped entry; the read list builds one item per entry on every content update.
        /// </summary>
        internal ICoreExternalPermissionEntry Entry { get; }

        /// <inheritdoc />
        public string Caption => Entry.DisplayName;

        /// <inheritdoc />
        public string Description { get; }

        /// <inheritdoc />
        public ICrossImage Icon { get; }

        /// <inheritdoc />
        public bool Selectable => false;

        /// <inheritdoc />
        public bool NavigatesForward => false;

        public CorePermissionInvitationStatus? InvitationStatus => Entry.InvitationStatus;

        public string InvitationStatusIcon { get; }

        public ExternalPermissionListItemViewModel(ICoreExternalPermissionEntry entry)
        {
            Entry               = entry;
            // Description and InvitationStatusIcon both come from PermissionInvitationUtils, so
            // they use the same invitation status.
            Description         = PermissionInvitationUtils.GetInvitationStatusDescription(Entry.InvitationStatus);
            Icon                = DetermineIcon(Entry.OwnerType);
            InvitationStatusIcon = PermissionInvitationUtils.GetInvitationStatusIcon(Entry.InvitationStatus);
        }

        private static ICrossImage DetermineIcon(CoreExternalPermissionOwnerType ownerType)
        {
            // Resource owners get the resource image; every other owner type, including values
            // added later, falls back to the user image.
            switch (ownerType)
            {
                case CoreExternalPermissionOwnerType.Resource:
                    return CrossImage.FromResource("permissionowner_resource");
                default:
                    return CrossImage.FromResource("permissionowner_user");
            }
        }
    }
}
