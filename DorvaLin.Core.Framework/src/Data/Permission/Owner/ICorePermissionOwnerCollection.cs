/*
 * An enumerable set of permission owners with lookups by id, GUID, display name, or domain and
 * display name together; each lookup returns a bool and hands the owner back through an out
 * parameter.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    public interface ICorePermissionOwnerCollection : IEnumerable<ICorePermissionOwner>
    {
        bool TryGetById(int permissionOwnerId, out ICorePermissionOwner permissionOwner);
        bool TryGetByGuid(GUID permissionOwnerGuid, out ICorePermissionOwner permissionOwner);
        bool TryGetByDisplayName(string displayName, out ICorePermissionOwner permissionOwner);
        bool TryGetByDomainAndDisplayName(string domainName, string displayName, out ICorePermissionOwner permissionOwner);
    }
}
