/*
 * Turns a query filter into a string for a source and a target object type.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Serializers
{
	public interface IQueryFilterSerializer
	{
		string Serialize(IQueryFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName);
	}
}
