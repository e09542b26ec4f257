using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    /// <summary>
    /// A comparison to a constant, op res = field-name op value.
    /// </summary>
    public class FieldValueComparisonConstraintDefinition : FieldComparisonConstraintDefinition
    {
        /// <summary>
        /// The value.
        /// </summary>
        public Object Value { get; }

        /// <summary>
        /// The value is stored as given, with no conversion or type check against the field, and
        /// may be null.
        /// </summary>
        public FieldValueComparisonConstraintDefinition(FieldName fieldName, FieldComparisonConstraintOperator comparisonOperator, Object value) : base(fieldName, comparisonOperator)
        {
            Value = value;
        }
    }
}
