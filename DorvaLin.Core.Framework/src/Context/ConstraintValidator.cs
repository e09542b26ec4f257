/*
 * Evaluates a constraint tree against one data object. IsValidFor switches on the constraint's
 * type: the And and Or cases call back into IsValidFor for their left and right branches, and
 * field-comparison leaves read the named field from the object and pass its value to the
 * definition's own check. Any other constraint type evaluates to false.
 */
#region references

using DorvaLin.Core.DSL.Model.Context.Constraint;
using DorvaLin.Core.Framework.Data;

#endregion

namespace DorvaLin.Core.Framework.Context
{
    public class ConstraintValidator
    {
        #region constraint definitions

        /// <summary>
        /// Virtual, so a subclass can change how a node is handled; the And and Or helpers call
        /// back into this method, so any override applies to nested branches as well.
        /// </summary>
        public virtual bool IsValidFor(ConstraintDefinition constraintDefinition, ICoreDataObject coreDataObject)
        {
            switch (constraintDefinition.Type)
            {
                case ConstraintType.FieldComparison: return ValidateFieldComparisonConstraint((FieldComparisonConstraintDefinition)constraintDefinition, coreDataObject);
                case ConstraintType.LogicalAnd: return ValidateAndConstraint((LogicConstraintDefinition)constraintDefinition, coreDataObject);
                case ConstraintType.LogicalOr: return ValidateOrConstraint((LogicConstraintDefinition)constraintDefinition, coreDataObject);
                // Unknown constraint types fail validation rather than throw.
                default: return false;
            }
        }
        #endregion

        private bool ValidateOrConstraint(LogicConstraintDefinition orConstraintDefinition, ICoreDataObject coreDataObject)
        {
            var left = orConstraintDefinition.Left;
            var right = orConstraintDefinition.Right;
            // The || short-circuits, so the right branch is never evaluated when the left one
            // already holds.
            return IsValidFor(left, coreDataObject) || IsValidFor(right, coreDataObject);
        }
        private bool ValidateAndConstraint(LogicConstraintDefinition andConstraintDefinition, ICoreDataObject coreDataObject)
        {
            var left = andConstraintDefinition.Left;
            var right = andConstraintDefinition.Right;
            // The && short-circuits, so the right branch is skipped as soon as the left one fails.
            return IsValidFor(left, coreDataObject) && IsValidFor(right, coreDataObject);
        }

        private bool ValidateFieldComparisonConstraint(FieldComparisonConstraintDefinition definition, ICoreDataObject coreDataObject)
        {
            // With no data object the comparison receives null, so the definition alone decides
            // how a missing value compares.
            var dataValue = coreDataObject != null
                ? coreDataObject[definition.FieldName].GetValue<object>()
                : null;
            return definition.IsValidFor(dataValue);
        }
    }
}
