/*
 * Supplies a default role name, either plain or with a description, per object type.
 */
namespace LorleRix.DomainEntity
{
    public interface IDefaultRoleProvider
    {
        string GetDefaultRoleName(ObjectTypeName objectTypeName);

        string GetDefaultRoleWithDescription(ObjectTypeName objectTypeName);
    }
}
