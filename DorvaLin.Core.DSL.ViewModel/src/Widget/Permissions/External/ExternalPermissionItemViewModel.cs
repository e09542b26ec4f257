/*
 * Wraps an external permission entry as a list item that can't be selected and doesn't navigate
 * forward. Caption and InvitationStatus read through to the entry on every access. Description,
 * Icon and InvitationStatusIcon are computed once in the constructor, so later changes to the
 * entry's invitation status don't update them.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.List;
using ICrossImage = DorvaLin.Core.Framework.Common.Imaging.ICrossImage;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
	public class ExternalPermissionItemViewModel : BaseViewModel, IPermissionItemViewModel, IListItemViewModel
	{
		public string Caption => Entry.DisplayName;

		public string Description { get; }

		public ICrossImage Icon { get; }

		public bool Selectable => false;

		public bool NavigatesForward => false;

		internal ICoreExternalPermissionEntry Entry { get; }

		public Framework.Data.Permission.Invitation.CorePermissionInvitationStatus? InvitationStatus => Entry.InvitationStatus;

		public string InvitationStatusIcon { get; }

		public ExternalPermissionItemViewModel(ICoreExternalPermissionEntry entry)
		{
			Entry = entry;

			Description = PermissionInvitationUtils.GetInvitationStatusDescription(Entry.InvitationStatus);
			Icon = DetermineIcon(Entry.OwnerType);
			InvitationStatusIcon = PermissionInvitationUtils.GetInvitationStatusIcon(Entry.InvitationStatus);
		}

		/// <summary>
		/// Picks the resource image only for the Resource owner type; every other owner type falls
		/// back to the user image.
		/// </summary>
		private static ICrossImage DetermineIcon(Framework.Data.Permission.Owner.CoreExternalPermissionOwnerType ownerType)
		{
			CrossImage icon;

			if (ownerType == Framework.Data.Permission.Owner.CoreExternalPermissionOwnerType.Resource)
			{
				icon = new CrossImage("permissionowner_resource");
			}
			else
			{
				icon = new CrossImage("permissionowner_user");
			}
			return icon;
		}
	}
}
