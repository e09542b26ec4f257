/*
 * Turns invitation statuses into display strings and copies the statuses of sync permission owners
 * onto permission item view models. CollectInvitationStatusesFromExternalUsers builds a
 * GUID-to-status dictionary from the owners of one SyncPermission. ApplyInvitationStatuses then
 * looks up each item's object GGUID in that dictionary and sets the item's status from it. Only
 * owners of type InternalSyncPermissionOwner go into the dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public static class ExternalPermissionExtensions
    {
        public static string ToDescription(this InvitationStatus invitationStatus) {
            // Any value without a case, including an integer cast to the enum that matches no
            // member, falls to the default branch and yields an empty string rather than an
            // exception.
            switch (invitationStatus) {
                case InvitationStatus.Unknown:
                    return Strings.ParticipantStatusUnknown;
                case InvitationStatus.Organizer:
                    return Strings.ParticipantStatusOrganizer;
                case InvitationStatus.NoResponseReceived:
                    return Strings.ParticipantStatusOpen;
                case InvitationStatus.Tentative:
                    return Strings.ParticipantStatusTentative;
                case InvitationStatus.Accept:
                    return Strings.ParticipantStatusYes;
                case InvitationStatus.Decline:
                    return Strings.ParticipantStatusNo;
                case InvitationStatus.Uninvite:
                    return Strings.ParticipantStatusUninvited;
                default:
                    return string.Empty;
            }
        }

        public static void ApplyInvitationStatuses(this List<PermissionsItemViewModel> permissionItemViewModels, SyncPermission syncPermission) {
            // The dictionary is empty when syncPermission or its owner list is null, and then no
            // item is changed.
            IDictionary<GUID, InvitationStatus> externalPermissionItemOwnerGuidToInvitationStatusMapping = syncPermission.CollectInvitationStatusesFromExternalUsers();

            foreach (PermissionsItemViewModel permissionsItemViewModel in permissionItemViewModels) {
                // An item whose GGUID has no entry keeps the InvitationStatus it already had; it
                // is not reset.
                if (!externalPermissionItemOwnerGuidToInvitationStatusMapping.TryGetValue(permissionsItemViewModel.Object.GGUID, out InvitationStatus internalPermissionItemStatus)) {
                    continue;
                }

                permissionsItemViewModel.InvitationStatus = internalPermissionItemStatus;
            }
        }

        public static IDictionary<GUID, InvitationStatus> CollectInvitationStatusesFromExternalUsers(this SyncPermission syncPermission) {
            Dictionary<GUID, InvitationStatus> syncPermissionOwnerGuidToInvitationStatusMapping = new Dictionary<GUID, InvitationStatus>();

            // The null-conditional check covers both a null syncPermission and a null owner
            // collection, so either case returns an empty dictionary.
            if (syncPermission?.SyncPermissionOwner == null) {
                return syncPermissionOwnerGuidToInvitationStatusMapping;
            }

            // OfType skips every owner that is not an InternalSyncPermissionOwner. The indexer
            // assignment means a repeated Guid does not throw; the last owner with that Guid wins.
            foreach (InternalSyncPermissionOwner syncPermissionOwner in syncPermission.SyncPermissionOwner.OfType<InternalSyncPermissionOwner>()) {
                syncPermissionOwnerGuidToInvitationStatusMapping[syncPermissionOwner.Guid] = syncPermissionOwner.InvitationStatus;
            }

            return syncPermissionOwnerGuidToInvitationStatusMapping;
        }
    }
}
