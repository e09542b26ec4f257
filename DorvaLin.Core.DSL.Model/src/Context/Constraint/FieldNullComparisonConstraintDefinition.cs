/*
 * A field comparison against null: it stores no value, only the field name and operator kept by
 * its base class.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    /// <summary>
    /// A comparison to null.
    /// </summary>
    public class FieldNullComparisonConstraintDefinition : FieldComparisonConstraintDefinition
    {
        public FieldNullComparisonConstraintDefinition(FieldName fieldName, FieldComparisonConstraintOperator comparisonOperator) : base(fieldName, comparisonOperator)
        {
        }
    }
}
