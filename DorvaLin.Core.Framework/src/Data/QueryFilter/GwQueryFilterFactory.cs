/*
 * Builds a comparison filter from a possible value by taking its database value as a plain object
 * and passing it to the base factory with the field definition's own type. A null possible value
 * gives a null value, which becomes a null check for Equal or NotEqual and no filter for any other
 * operator.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;


namespace DorvaLin.Core.Framework.Data.QueryFilter
{
    public class GwQueryFilterFactory : QueryFilterFactoryBase
    {
        public override IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, IFieldDefinition fieldDefinition, ComparisonOperator comparisonOperator, IPossibleValue possibleValue)
        {
            object value = possibleValue?.GetDatabaseValue<object>();
            return CreateComparisonFilter(objectTypeName, fieldName, fieldDefinition.FieldType, comparisonOperator, value);
        }
    }
}
