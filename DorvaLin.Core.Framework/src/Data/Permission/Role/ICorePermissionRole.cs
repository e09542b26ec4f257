/*
 * A permission role with a string id, an IsEmpty flag and an internal backend role, comparable for
 * equality.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Role
{
    public interface ICorePermissionRole : IEquatable<ICorePermissionRole>
    {
        string Id { get; }
        bool IsEmpty { get; }

        internal PermissionRole BackendRole { get; }
    }
}
