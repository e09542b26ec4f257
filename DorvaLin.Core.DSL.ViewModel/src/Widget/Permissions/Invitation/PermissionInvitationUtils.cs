/*
 * Maps invitation statuses to display labels and icon names, and assigns statuses to internal
 * permission item view models. Assignment runs two passes over the same items. The internal pass
 * sets NoResponse on every item whose owner has an invited direct entry. The external pass then
 * overwrites matching items with the status stored in the external entries, so running the passes
 * in reverse order would let NoResponse replace recorded answers. Items matched by neither pass
 * keep their existing status.
 */
using VelreRa.Extensions;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation
{
    public static class PermissionInvitationUtils
    {
        /// <summary>
        /// Unknown and NoResponse share the same "no response" label; unknown statuses yield an empty
        /// string.
        /// </summary>
        public static string GetInvitationStatusDescription(CorePermissionInvitationStatus invitationStatus)
        {
            switch (invitationStatus)
            {
                case CorePermissionInvitationStatus.Organizer:
                    return Strings.PermissionInvitationStatusOrganizerLabel;
                case CorePermissionInvitationStatus.NoResponse:
                    return Strings.PermissionInvitationStatusNoResponseLabel;
                case CorePermissionInvitationStatus.Unknown:
                    return Strings.PermissionInvitationStatusNoResponseLabel;
                case CorePermissionInvitationStatus.Accepted:
                    return Strings.PermissionInvitationStatusAcceptedLabel;
                case CorePermissionInvitationStatus.Tentative:
                    return Strings.PermissionInvitationStatusTentativeLabel;
                case CorePermissionInvitationStatus.Declined:
                    return Strings.PermissionInvitationStatusDeclinedLabel;
                case CorePermissionInvitationStatus.Uninvited:
                    return Strings.PermissionInvitationStatusUninvitedLabel;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Organizer and Uninvited have labels but no icon: they fall to the default branch and
        /// return an empty string. Unknown shares the open icon with NoResponse, just as it shares
        /// that status's label.
        /// </summary>
        public static string GetInvitationStatusIcon(CorePermissionInvitationStatus invitationStatus)
        {
            switch (invitationStatus)
            {
                case CorePermissionInvitationStatus.NoResponse:
                    return "participant_status_open";
                case CorePermissionInvitationStatus.Unknown:
                    return "participant_status_open";
                case CorePermissionInvitationStatus.Accepted:
                    return "participant_status_yes";
                case CorePermissionInvitationStatus.Tentative:
                    return "participant_status_tentative";
                case CorePermissionInvitationStatus.Declined:
                    return "participant_status_no";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The order matters: internal statuses mark every invited owner as NoResponse first, then
        /// the external pass replaces that with the recorded answer where one exists.
        /// </summary>
        public static void ApplyInternalAndExternalInvitationStatuses(ICoreDataObject coreDataObject, IReadOnlyList<IInternalPermissionItemViewModel> permissionItemViewModels)
        {
            ApplyInternalInvitationStatuses(coreDataObject, permissionItemViewModels);

            ApplyExternalInvitationStatuses(coreDataObject, permissionItemViewModels);
        }

        public static void ApplyInternalInvitationStatuses(ICoreDataObject coreDataObject, IEnumerable<IInternalPermissionItemViewModel> permissionItemViewModels)
        {
            // If no direct entry is invited, the method returns before building the set and leaves
            // every item unchanged.
            if (!coreDataObject.Permissions.Direct.Entries.Any(entry => entry.Invited))
            {
                return;
            }

            // The set holds the owner guids of invited direct entries, so each item lookup is a
            // hash check and duplicate owners collapse into one key.
            var invitedGuids = new HashSet<GUID>(coreDataObject.Permissions.Direct.Entries.Where(entry => entry.Invited).Select(entry => entry.Owner.Gguid).NotNull());

            foreach (var permissionItemViewModel in permissionItemViewModels)
            {
                // Only matching items are changed; items whose owner is not invited are not reset,
                // so any status they already have stays.
                if (invitedGuids.Contains(permissionItemViewModel.OwnerGuid))
                {
                    permissionItemViewModel.SetInvitationStatus(CorePermissionInvitationStatus.NoResponse);
                }
            }
        }

        /// <summary>
        /// Overwrites any status set from the direct entries, so external answers such as Accepted
        /// or Declined take priority over NoResponse. Items with no matching external entry keep
        /// whatever status they already had.
        /// </summary>
        public static void ApplyExternalInvitationStatuses(ICoreDataObject coreDataObject, IEnumerable<IInternalPermissionItemViewModel> permissionItemViewModels)
        {
            // If external permissions are unavailable or have no entries, the method applies
            // nothing, and statuses from the internal pass remain.
            if (!coreDataObject.Permissions.External.Available || !coreDataObject.Permissions.External.Entries.Any())
            {
                return;
            }

            // Only entries for internal owners with a non-null guid are keyed. The null filter is
            // what makes the non-null assertion on OwnerGuid hold.
            var externalInvitationStatuses = coreDataObject.Permissions.External.Entries
                .Where(entry => entry.IsInternalOwner && entry.OwnerGuid != null)
                .ToDictionarySafe(entry => entry.OwnerGuid!);

            foreach (var permissionItemViewModel in permissionItemViewModels)
            {
                // For example, an owner invited directly is NoResponse after the internal pass. If
                // an external entry with the same guid records Declined, the item ends up as
                // Declined. If there is no such entry, it stays NoResponse.
                if (externalInvitationStatuses.TryGetValue(permissionItemViewModel.OwnerGuid, out var externalEntry))
                {
                    permissionItemViewModel.SetInvitationStatus(externalEntry.InvitationStatus);
                }
            }
        }
    }
}
