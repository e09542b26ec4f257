/*
 * Resolves the role name configured for a field of an object type.
 */
namespace LorleRix.DomainEntity
{
    public interface IRoleConfigurationProvider
    {
        string GetRoleFor(string objectTypeName, FieldName fieldName);
    }
}
