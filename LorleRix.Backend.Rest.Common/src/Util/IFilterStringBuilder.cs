/*
 * Contract for turning a query filter into a string, given both the source and the target object
 * type names.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.Util
{
    public interface IFilterStringBuilder
    {
        string Build(IQueryFilter filter, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName);
    }
}
