/*
 * One external permission entry: display name, email address, owner type and GUID, whether the
 * owner is internal, and the invitation status, comparable for equality with other entries.
 */
using System;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Entry
{
    public interface ICoreExternalPermissionEntry : IEquatable<ICoreExternalPermissionEntry>
    {
        string DisplayName { get; }
        string EmailAddress { get; }

        CoreExternalPermissionOwnerType OwnerType { get; }
        bool IsInternalOwner { get; }

        GUID OwnerGuid { get; }

        CorePermissionInvitationStatus InvitationStatus { get; }

        /// <summary>
        /// The backend SyncPermissionOwner is an internal member, so only this assembly can read
        /// it.
        /// </summary>
        internal SyncPermissionOwner BackendEntry { get; }
    }
}
