/*
 * Tells whether domain prefixing is enabled for a user field of an object type.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Users
{
	public interface IBackendUserFieldHandler
	{
		bool DomainPrefixingEnabledForField(ObjectTypeName objectTypeName, FieldName fieldName);
	}
}
