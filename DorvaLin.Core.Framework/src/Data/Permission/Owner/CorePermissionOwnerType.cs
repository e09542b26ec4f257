/*
 * The three kinds of permission owner: user, group and resource.
 */
namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    public enum CorePermissionOwnerType
    {
        User,
        Group,
        Resource
    }
}
