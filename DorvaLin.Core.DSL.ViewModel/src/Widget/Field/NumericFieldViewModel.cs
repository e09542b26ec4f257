/*
 * Serves as the base for nullable numeric fields, adding a minimum/maximum check on top of the
 * inherited widget validation. Any issue from the base validation is returned first and ends the
 * check. Otherwise a range validator, created lazily through the subclass hook
 * CreateRangeValidator, checks Value. A value below the minimum or above the maximum becomes an
 * error-level issue whose message names the crossed limit.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data.Validation.RangeValidators;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public abstract class NumericFieldViewModel<TValue> : FieldWithValueEditorViewModel<TValue?> where TValue : struct, IComparable<TValue>
    {
        #region members
        /// <summary>
        /// Created on the first validation that has a field definition and kept from then on; a
        /// later FieldDefinition change does not rebuild it.
        /// </summary>
        private NumericRangeValidatorBase<TValue> _rangeValidator;
        #endregion


        #region constructors
       
        protected NumericFieldViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        #endregion


        #region interface

        protected override ValidationIssue CalculateWidgetValidationIssue()
        {
            var issue = base.CalculateWidgetValidationIssue();
            if (issue != null)
            {
                return issue;
            }

            // Without a definition there are no limits to apply, and the validator is not created
            // yet, so it can still be built once a definition is available.
            if (FieldDefinition == null)
            {
                return null;
            }

            if (_rangeValidator == null)
            {
                _rangeValidator = CreateRangeValidator();
            }

            // Value is nullable here; how a null value is judged is left to the validator.
            var validationResult = _rangeValidator.Validate(Value);

            switch (validationResult.Result)
            {
                case NumericRangeValidationResult.LessThanMinimum:
                    // ViolatedLimit is shown in the message, so the text names the limit the
                    // value crossed.
                    return new ValidationIssue(
                        GetFieldCaption(),
                        ValidationIssueLevel.Error,
                        string.Format(
                            Strings.ValidationIssueFieldValueSmallerThanMinimum,
                            validationResult.ViolatedLimit));

                // For example, a value of 150 checked against a maximum of 100 lands here, and the
                // message is formatted with 100.
                case NumericRangeValidationResult.GreaterThanMaximum:
                    return new ValidationIssue(
                        GetFieldCaption(),
                        ValidationIssueLevel.Error,
                        string.Format(
                            Strings.ValidationIssueFieldValueLargerThanMaximum,
                            validationResult.ViolatedLimit));
            }
            // Any other result, such as a value within range, yields no issue.
            return null;
        }

        protected abstract NumericRangeValidatorBase<TValue> CreateRangeValidator();

        #endregion
    }
}
