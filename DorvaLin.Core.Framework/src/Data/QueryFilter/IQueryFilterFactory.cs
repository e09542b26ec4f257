/*
 * Builds comparison filters on one field of an object type from an operator and a comparison
 * value.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.QueryFilter
{
    public interface IQueryFilterFactory
    {
        IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, IFieldDefinition fieldDefinition, ComparisonOperator comparisonOperator, object value);
        /// <summary>
        /// This overload takes a selection list possible value instead of the raw object value the
        /// first overload accepts.
        /// </summary>
        IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, IFieldDefinition fieldDefinition, ComparisonOperator comparisonOperator, IPossibleValue possibleValue);
    }
}
