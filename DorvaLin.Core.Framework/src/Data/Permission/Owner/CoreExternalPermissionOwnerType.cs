/*
 * The kinds of external permission owner: user, resource, address or email address.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    public enum CoreExternalPermissionOwnerType
    {
        User,
        Resource,
        Address,
        EmailAddress
    }
}
