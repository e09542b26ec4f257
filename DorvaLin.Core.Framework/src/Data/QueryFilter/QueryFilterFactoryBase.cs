/*
 * Maps a field type, an operator and a raw value to a typed comparison filter. Subclasses decide
 * how a possible value becomes a raw value and which field type applies, then call the protected
 * method. The public object overload uses the field definition's own type. Several cases produce
 * no filter: a null value with an operator other than Equal or NotEqual, an unparsable GUID,
 * Currency, and unlisted types. In each of these the result is null, so callers must handle a null
 * filter.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.QueryFilter
{
    public abstract class QueryFilterFactoryBase : IQueryFilterFactory
    {
        public abstract IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, 
            IFieldDefinition fieldDefinition, ComparisonOperator comparisonOperator, IPossibleValue possibleValue);
        
        /// <summary>
        /// For callers that already hold a raw value. No value conversion happens here beyond what
        /// the protected method does for the definition's field type.
        /// </summary>
        public IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, 
            IFieldDefinition fieldDefinition, ComparisonOperator comparisonOperator, object value)
        {
            return CreateComparisonFilter(objectTypeName, fieldName, fieldDefinition.FieldType, comparisonOperator, value);
        }

        protected IComparisonFilter CreateComparisonFilter(ObjectTypeName objectTypeName, FieldName fieldName, 
            FieldType fieldType, ComparisonOperator comparisonOperator, object value)
        {
            // A null value turns into a null test instead of a typed filter. For example, null
            // with NotEqual gives a NotNull filter, and null with any other operator except Equal
            // returns null.
            if (value == null)
            {
                if (comparisonOperator == ComparisonOperator.Equal)
                {
                    return new NullComparisonFilter(fieldName, ComparisonOperator.IsNull);
                }
                if (comparisonOperator == ComparisonOperator.NotEqual)
                {
                    return new NullComparisonFilter(fieldName, ComparisonOperator.NotNull);
                }

                return null;
            }

            switch (fieldType)
            {
                case FieldType.Boolean:
                    return new BooleanComparisonFilter(fieldName, comparisonOperator, value.ConvertObjectValue<bool>());

                case FieldType.DateTime:
                    return new DateTimeComparisonFilter(fieldName, comparisonOperator, value.ConvertObjectValue<DateTime>());

                // Double is compared as decimal too, so its values must convert to decimal.
                case FieldType.Decimal:
                case FieldType.Double:
                    return new DecimalComparisonFilter(fieldName, comparisonOperator, value.ConvertObjectValue<decimal>());

                case FieldType.Gguid:
                    GUID guid;
                    // Parsing goes through ToString, so either a GUID object or its text form is
                    // accepted. Text that does not parse yields null rather than an exception.
                    if (!GUID.TryParse(value.ToString(), out guid))
                    {
                        return null;
                    }
                    return new GuidComparisonFilter(fieldName, comparisonOperator, guid);

                case FieldType.Int:
                // Int and Suggestions are converted to int and then widened into a long filter, so
                // a value outside the int range fails the conversion before it reaches the filter.
                case FieldType.Suggestions:
                    return new LongComparisonFilter(fieldName, comparisonOperator, value.ConvertObjectValue<int>());

                case FieldType.Long:
                    return new LongComparisonFilter(fieldName, comparisonOperator, value.ConvertObjectValue<long>());

                case FieldType.String:
                case FieldType.Text:
                    return new StringComparisonFilter(fieldName, comparisonOperator, value.ConvertObjectValue<string>());

                // Currency gets no filter, the same result as the default branch.
                case FieldType.Currency:
                    return null;

                default:
                    return null;
            }
        }
    }
}
