/*
 * One direct permission entry: its owner, level and role and whether the owner was invited,
 * comparable for equality with other entries.
 */
using System;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Entry
{
    public interface ICoreDirectPermissionEntry : IEquatable<ICoreDirectPermissionEntry>
    {
        ICorePermissionOwner Owner { get; }
        ICoreDirectPermissionLevel Level { get; }
        ICorePermissionRole Role { get; }
        bool Invited { get; }

        /// <summary>
        /// Exposes the backend Permission value behind the entry; as an internal interface member
        /// it is visible only inside this assembly.
        /// </summary>
        internal LorleRix.DomainEntity.Permission BackendEntry { get; }
    }
}
