using System;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Context.Constraint;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.Framework.Context
{
    /// <summary>
    /// Evaluates a constraint tree against one data object; an unknown constraint type, unknown
    /// operator or missing field value counts as no match rather than an error.
    /// </summary>
    public class ContextConstraintMatcher
    {
        /// <summary>
        ///     Check if the a core data object matches a specific constraint.
        /// </summary>
        /// <param name="constraintDefinition">The constraint to match</param>
        /// <param name="coreDataObject">The core data object to check against the constraint</param>
        /// <returns><c>True</c> when the data object matches the given constraints</returns>
        public virtual bool Matches(ConstraintDefinition constraintDefinition, ICoreDataObject coreDataObject)
        {
            // A missing constraint never matches, so an And with a null side is false and an Or
            // falls back to its other side.
            if (constraintDefinition == null)
                return false;

            switch (constraintDefinition)
            {
                case FieldComparisonConstraintDefinition fieldComparison:
                    return ValidateFieldComparisonConstraint(fieldComparison, coreDataObject);

                case LogicConstraintDefinition logicConstraint:
                    return ValidateLogicConstraint(logicConstraint, coreDataObject);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only And and Or are handled; any other operator makes the whole constraint fail.
        /// </summary>
        private bool ValidateLogicConstraint(LogicConstraintDefinition logicConstraint, ICoreDataObject coreDataObject)
        {
            // Logical and mathematical operators are represented as the LogicConstraintDefinition class. 
            // Those operators contain compareswhich contain a left and right constraint definition. For each operator a sub logic is needed
            switch (logicConstraint.Operator)
            {
                case LogicConstraintOperator.And:
                    return ValidateAndConstraint(logicConstraint, coreDataObject);
                case LogicConstraintOperator.Or:
                    return ValidateOrConstraint(logicConstraint, coreDataObject);
            }

            return false;
        }

        private bool ValidateOrConstraint(LogicConstraintDefinition orConstraint, ICoreDataObject coreDataObject)
        {
            var left = orConstraint.Left;
            var right = orConstraint.Right;
            // Short-circuits: the right side is not evaluated when the left already matches.
            return Matches(left, coreDataObject) || Matches(right, coreDataObject);
        }

        private bool ValidateAndConstraint(LogicConstraintDefinition andConstraint, ICoreDataObject coreDataObject)
        {
            var left = andConstraint.Left;
            var right = andConstraint.Right;
            // Short-circuits: the right side is not evaluated when the left already fails.
            return Matches(left, coreDataObject) && Matches(right, coreDataObject);
        }

        private bool ValidateFieldComparisonConstraint(FieldComparisonConstraintDefinition fieldComparison, ICoreDataObject coreDataObject)
        {
            // Without a data object no field comparison can match, and NotEqual is false here as
            // well.
            if (coreDataObject == null)
                return false;

            ICoreField coreField = coreDataObject[fieldComparison.FieldName];

            return TryGetFieldValue(coreField, out object fieldValue) &&
                CompareFieldValue(fieldComparison, fieldValue);
        }

        /// <summary>
        /// Returns false only when the field has no simple value type; a field that is set but
        /// empty still succeeds, with a null value, so null comparisons can match it.
        /// </summary>
        private bool TryGetFieldValue(ICoreField coreField, out object fieldValue)
        {
            // Check whether the field is a selection value list field and whether it has a value.
            if (coreField.Definition.IsSelectionValueListField())
            {
                // Get value, it might be null if not set
                ISuggestedValue selectionSinglelListValue = coreField.GetValue<ISuggestedValue>();
                // For selection list fields the first selected entry's DisplayId is compared; when
                // there is none, the simple value type is used instead.
                if (selectionSinglelListValue != null)
                {
                    // Value was set, find pvalue from suggested value.
                    string value = selectionSinglelListValue.Values.FirstOrDefault()?.DisplayId;
                    // If pvalue was found, return it as the resulting value.
                    if (!string.IsNullOrEmpty(value))
                    {
                        fieldValue = value;
                        return true;
                    }
                }
            }

            // Get system type for data object field.
            Type fieldValueSystemType = GetFieldValueType(coreField);
            // Get the data object field value or null.
            fieldValue = fieldValueSystemType != null ? CoreField.GetObjectValue(coreField, fieldValueSystemType) : null;

            return fieldValueSystemType != null;
        }

        private Type GetFieldValueType(ICoreField coreField)
        {
            // Get core field system value type.
            Type systemValueType = coreField.Definition.GetSimpleValueType();
            // Fields without a simple value type cannot be compared, so the caller treats them as
            // not matching.
            if (systemValueType == null)
                return null;

            // The null value can be a nullable boolean which is not possible.
            if (systemValueType == typeof(bool?))
                return systemValueType.GetNonNullableType();

            return systemValueType;
        }

        private bool CompareFieldValue(FieldComparisonConstraintDefinition fieldComparison, object fieldValue)
        {
            switch (fieldComparison.Operator)
            {
                case FieldComparisonConstraintOperator.Equal:
                    return FieldMatchesConstraintValue(fieldComparison, fieldValue);

                case FieldComparisonConstraintOperator.NotEqual:
                    // NotEqual is the plain negation of Equal, so a null field is NotEqual to any
                    // concrete value.
                    return !FieldMatchesConstraintValue(fieldComparison, fieldValue);
            }

            return false;
        }

        private bool FieldMatchesConstraintValue(FieldComparisonConstraintDefinition fieldComparison, object fieldValue)
        {
            switch (fieldComparison)
            {
                case FieldValueComparisonConstraintDefinition fieldValueComparison:
                    return FieldValueMatchesConstraintValue(fieldValueComparison, fieldValue);

                case FieldNullComparisonConstraintDefinition _:
                    return fieldValue == null;
            }

            return false;
        }

        private bool FieldValueMatchesConstraintValue(FieldValueComparisonConstraintDefinition fieldValueComparison, object fieldValue)
        {
            // A null field only matches through a null comparison, never a value comparison.
            if (fieldValue == null)
                return false;
            
            if (fieldValue.Equals(fieldValueComparison.Value))
                return true;

            // Try to convert both values to the same type
            // to have the ability of comparing date objects as date times and decimals as strings in constraint definitions.

            try
            {
                Type fieldValueType = fieldValue.GetType();
                // The constraint value is converted to the field's runtime type, so for example a
                // string constraint can match a decimal or date field. A failed conversion lands
                // in the catch and counts as no match.
                object constraintValue = Convert.ChangeType(fieldValueComparison.Value, fieldValueType);

                // Some special string handling.
                if (fieldValueType == typeof(string))
                    return string.Equals((string)fieldValue, (string)constraintValue, StringComparison.OrdinalIgnoreCase);

                return constraintValue.Equals(fieldValue);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
