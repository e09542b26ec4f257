/*
 * Answers false for every object type and field, so this backend never prefixes user selections
 * with a domain.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Users
{
    public class OpenBackendUserFieldHandler : IBackendUserFieldHandler
    {
        public bool DomainPrefixingEnabledForField(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            return false;
        }
    }
}
