using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    /// <summary>
    /// Base class for a field comparison constraint definition. Field comparison constraints compare a single field value to one
    /// more values. E.g. "EMPLOYEEID = 1234567". Dervied classes compare to other fields in the same entity, or
    /// constants.
    /// </summary>
    public class FieldComparisonConstraintDefinition : ConstraintDefinition
    {
        /// <summary>
        /// The field name.
        /// </summary>
        public FieldName FieldName { get; }

        /// <summary>
        /// The comparison operator.
        /// </summary>
        public FieldComparisonConstraintOperator Operator { get; }

        /// <summary>
        /// An iterator builds a new sequence on each enumeration. It always yields exactly one
        /// name, even when FieldName is null.
        /// </summary>
        public override IEnumerable<FieldName> ReferencedFieldNames => GetReferencedFieldNames();

        /// <summary>
        /// Derived classes add only what they compare against. The referenced name is always just
        /// this field.
        /// </summary>
        public FieldComparisonConstraintDefinition(FieldName fieldName, FieldComparisonConstraintOperator comparisonOperator)
        {
            FieldName = fieldName;
            Operator = comparisonOperator;
        }

        /// <summary>
        /// The iterator is kept separate so the property can use yield without storing a list.
        /// </summary>
        private IEnumerable<FieldName> GetReferencedFieldNames()
        {
            yield return FieldName;
        }
    }
}
