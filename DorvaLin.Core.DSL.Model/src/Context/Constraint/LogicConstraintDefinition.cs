using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.Model.Context.Constraint
{
    /// <summary>
    /// A constraint that takes two child constraints and determines its own value using a logic operator (res = left op right).
    /// </summary>
    public class LogicConstraintDefinition : ConstraintDefinition
    {
        /// <summary>
        /// The logical operator.
        /// </summary>
        public LogicConstraintOperator Operator { get; }
        /// <summary>
        /// The left child constraint.
        /// </summary>
        public ConstraintDefinition Left { get; }
        /// <summary>
        /// The right child constraint.
        /// </summary>
        public ConstraintDefinition Right { get; }

        /// <inheritdoc/>
        public override IEnumerable<LorleRix.DomainEntity.FieldName> ReferencedFieldNames { get; }

        public LogicConstraintDefinition(LogicConstraintOperator logicConstraintOperator, ConstraintDefinition left, ConstraintDefinition right)
        {
            Operator = logicConstraintOperator;
            Left = left;
            Right = right;
            // The sequence is composed once here and evaluated lazily on each enumeration. A null
            // child contributes nothing, and duplicates are removed. For example, a left child
            // with A and B and a right child with B and C give A, B, C.
            ReferencedFieldNames = (Left?.ReferencedFieldNames ?? Enumerable.Empty<LorleRix.DomainEntity.FieldName>()).Concat(Right?.ReferencedFieldNames ?? Enumerable.Empty<LorleRix.DomainEntity.FieldName>()).Distinct();
        }
    }
}
