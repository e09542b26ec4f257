/*
 * Wraps a backend permission owner record as a core permission entry. Every value is read live
 * from the wrapped record, and backend owner types and invitation statuses are translated into the
 * core enums. An owner type passed to the constructor replaces the translated type, and that
 * replacement feeds IsInternalOwner, equality and hashing alike. Two entries are equal when their
 * five exposed values match, whichever records stand behind them.
 */
using System;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Entry
{
    internal class CoreExternalPermissionEntry : ICoreExternalPermissionEntry
    {
        private readonly SyncPermissionOwner _backendEntry;
        /// <summary>
        /// When null, OwnerType is recomputed from the backend record on every read. When set, the
        /// backend type is ignored.
        /// </summary>
        private readonly CoreExternalPermissionOwnerType? _ownerTypeOverride;

        public string DisplayName => _backendEntry.DisplayName;
        public string EmailAddress => _backendEntry.EmailAddress;
        public CoreExternalPermissionOwnerType OwnerType => _ownerTypeOverride ?? ConvertToCoreOwnerType(_backendEntry.Type);
        /// <summary>
        /// True only for User and Resource, so Address and EmailAddress owners count as external.
        /// Because it reads OwnerType, an override changes the answer.
        /// </summary>
        public bool IsInternalOwner => OwnerType == CoreExternalPermissionOwnerType.User ||
                                       OwnerType == CoreExternalPermissionOwnerType.Resource;

        public GUID OwnerGuid => _backendEntry.Guid;

        public CorePermissionInvitationStatus InvitationStatus => ConvertToCoreInvitationStatus(_backendEntry.InvitationStatus);

        /// <summary>
        /// This is an explicit implementation, so the raw record can be reached only through the
        /// interface and not through a reference typed as this class.
        /// </summary>
        SyncPermissionOwner ICoreExternalPermissionEntry.BackendEntry => _backendEntry;

        public CoreExternalPermissionEntry(SyncPermissionOwner backendEntry,
                                           CoreExternalPermissionOwnerType? ownerTypeOverride = null)
        {
            _backendEntry = backendEntry;
            _ownerTypeOverride = ownerTypeOverride;
        }

        public override bool Equals(object obj)
        {
            // Any implementation of the interface can compare equal, not just this class.
            var other = obj as ICoreExternalPermissionEntry;
            return other != null && Equals(other);
        }

        public bool Equals(ICoreExternalPermissionEntry other)
        {
            // Compares converted values, so backend Accept and UserAccept both read as Accepted
            // and do not make two entries differ.
            return other != null && string.Equals(DisplayName, other.DisplayName) &&
                   string.Equals(EmailAddress, other.EmailAddress) && OwnerType == other.OwnerType &&
                   OwnerGuid == other.OwnerGuid && InvitationStatus == other.InvitationStatus;
        }

        public override int GetHashCode()
        {
            // Combines the same five values that Equals checks, multiplying by 397 before each
            // XOR, so equal entries hash alike. A null name or email contributes 0.
            return ((((((DisplayName != null ? DisplayName.GetHashCode() : 0) * 397) ^
                       (EmailAddress != null ? EmailAddress.GetHashCode() : 0)) * 397 ^
                      (int) OwnerType) * 397 ^
                     (OwnerGuid != null ? OwnerGuid.GetHashCode() : 0)) * 397) ^
                   (int) InvitationStatus;
        }

        private static CoreExternalPermissionOwnerType ConvertToCoreOwnerType(
            SyncPermissionOwnerType backendOwnerType)
        {
            switch (backendOwnerType)
            {
                case SyncPermissionOwnerType.User:
                    return CoreExternalPermissionOwnerType.User;
                case SyncPermissionOwnerType.Resource:
                    return CoreExternalPermissionOwnerType.Resource;
                case SyncPermissionOwnerType.Address:
                    return CoreExternalPermissionOwnerType.Address;
                // Any backend owner type without its own case is reported as EmailAddress.
                default:
                    return CoreExternalPermissionOwnerType.EmailAddress;
            }
        }

        private static CorePermissionInvitationStatus ConvertToCoreInvitationStatus(
            InvitationStatus backendInvitationStatus)
        {
            switch (backendInvitationStatus)
            {
                // Each plain status and its User-prefixed twin collapse to one core status; for
                // example, Decline and UserDecline both give Declined. Values with no case give
                // Unknown.
                case LorleRix.DomainEntity.InvitationStatus.Organizer:
                    return CorePermissionInvitationStatus.Organizer;
                case LorleRix.DomainEntity.InvitationStatus.Tentative:
                case LorleRix.DomainEntity.InvitationStatus.UserTentative:
                    return CorePermissionInvitationStatus.Tentative;
                case LorleRix.DomainEntity.InvitationStatus.Accept:
                case LorleRix.DomainEntity.InvitationStatus.UserAccept:
                    return CorePermissionInvitationStatus.Accepted;
                case LorleRix.DomainEntity.InvitationStatus.Decline:
                case LorleRix.DomainEntity.InvitationStatus.UserDecline:
                    return CorePermissionInvitationStatus.Declined;
                case LorleRix.DomainEntity.InvitationStatus.NoResponseReceived:
                    return CorePermissionInvitationStatus.NoResponse;
                case LorleRix.DomainEntity.InvitationStatus.Uninvite:
                    return CorePermissionInvitationStatus.Uninvited;
                default:
                    return CorePermissionInvitationStatus.Unknown;
            }
        }
    }
}
