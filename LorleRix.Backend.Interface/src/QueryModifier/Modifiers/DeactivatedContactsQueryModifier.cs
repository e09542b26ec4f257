/*
 * For ADDRESS queries only, adds a condition that the Deactivated field is not true, changing the
 * given query in place. Other object types are left unchanged.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Interface.QueryModifier.Modifiers
{
    public class DeactivatedContactsQueryModifier : IQueryModifier
    {
        public void Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName)
        {
            if ((string)objectTypeName != "ADDRESS")
            {
                return;
            }
            var filter = new BooleanComparisonFilter(string.Format("ADDRESS.{0}", FieldNames.Address.Deactivated), ComparisonOperator.NotEqual, true);
            // Without an existing filter the condition stands alone; otherwise it is ANDed so the
            // earlier restrictions still apply.
            if (query.Filter == null)
            {
                query.Filter = filter;
            }
            else
            {
                query.Filter = new LogicFilter(LogicFilterType.And, query.Filter, filter);
            }
        }
    }
}
