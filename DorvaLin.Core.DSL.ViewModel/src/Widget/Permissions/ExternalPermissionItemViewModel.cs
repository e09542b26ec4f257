/*
 * Presents one sync permission owner as a list row with a caption, a status description, an icon
 * chosen by owner type and a status icon. Description and StatusIcon are computed once in the
 * constructor. Caption, Icon and the status used for sorting are read from the owner each time
 * they are accessed. CompareTo puts rows with higher status enum values first, then orders by
 * caption.
 */
using System;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class ExternalPermissionItemViewModel : BaseViewModel, IComparable<ExternalPermissionItemViewModel>
    {
        public string Caption => _syncPermissionOwner.DisplayName;
        public string Description { get; }
        public ICrossImage Icon {
            get {
                // Every owner type other than Resource gets the user icon.
                if (_syncPermissionOwner.Type != SyncPermissionOwnerType.Resource) {
                    return CrossImage.FromResource("permissionowner_user");
                }

                return CrossImage.FromResource("permissionowner_resource");
            }
        }

        public string StatusIcon { get; }

        private readonly ISyncPermissionOwner _syncPermissionOwner;
        private InvitationStatus InvitationStatus => _syncPermissionOwner.InvitationStatus;

        public ExternalPermissionItemViewModel(ISyncPermissionOwner syncPermissionOwner) {
            _syncPermissionOwner = syncPermissionOwner;

            // Both values are fixed here. A later change to the owner's status does not update
            // them, although the sort key, which reads the owner directly, does follow the change.
            Description = syncPermissionOwner.InvitationStatus.ToDescription();
            StatusIcon = DetermineIcon(syncPermissionOwner.InvitationStatus);
        }

        /// <summary>
        /// Statuses without a case here, such as Unknown, Organizer and Uninvite, get no status
        /// icon.
        /// </summary>
        private string DetermineIcon(InvitationStatus invitationStatus) {

            switch (invitationStatus) {
                case InvitationStatus.Tentative:
                    return "participant_status_tentative";
                case InvitationStatus.Accept:
                    return "participant_status_yes";
                case InvitationStatus.Decline:
                    return "participant_status_no";
                case InvitationStatus.NoResponseReceived:
                    return "participant_status_open";
                default:
                    return string.Empty;
            }
        }

        public int CompareTo(ExternalPermissionItemViewModel other) {
            // Negating the status value reverses the order under an ascending sort. For example,
            // statuses with values 1 and 4 get keys -1 and -4, so the row with 4 comes first.
            int result = GetInvitationStatusSortKey(this).CompareTo(GetInvitationStatusSortKey(other));

            if (result == 0) {
                // Ties are broken by caption, ignoring case under the current culture.
                // string.Compare orders a null caption before any non-null one.
                result = string.Compare(Caption, other.Caption, StringComparison.CurrentCultureIgnoreCase);
            }

            return result;
        }

        private static int GetInvitationStatusSortKey(ExternalPermissionItemViewModel externalPermissionItem) {
            return -(int)externalPermissionItem.InvitationStatus;
        }
    }
}
