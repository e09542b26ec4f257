/*
 * Provides no default roles: both lookups return an empty string for any object type name,
 * including null.
 */
namespace LorleRix.DomainEntity
{
    public class GwDefaultRoleProvider : IDefaultRoleProvider
    {
        public string GetDefaultRoleName(ObjectTypeName objectTypeName)
        {
            return string.Empty;
        }

        public string GetDefaultRoleWithDescription(ObjectTypeName objectTypeName)
        {
            return string.Empty;
        }
    }
}
