/*
 * Validates the fields of one core data object in two ways: with validation scripts attached to
 * each field definition, and with metadata checks for mandatory, recommended and numeric range.
 * ValidateDataObjectAsync sends every field definition through ValidateFieldAsync, which skips
 * unreadable fields and then runs the kinds of validation asked for in the flags. Script
 * evaluators are created lazily, one per ScriptProperty, and cached for the life of this
 * validator. Registration subscribes to those same cached evaluators, so a change in an
 * evaluator's value raises FieldValidationDependencyChanged for the field it was registered under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data.Validation.RangeValidators;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Library;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Validation
{
    internal class CoreDataValidator : ICoreDataValidator
    {
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly ICoreDataObject _coreDataObject;
        private readonly ScriptContextProvider _scriptContextProvider;

        /// <summary>
        /// Maps each subscribed evaluator to the field name it was first registered for. It is
        /// created on the first registration and then serves as the lookup when a value change
        /// arrives.
        /// </summary>
        private Dictionary<IValueEvaluator, FieldName> _listenedValidationScriptEvaluatorsToFields;
        /// <summary>
        /// Caches evaluators by ScriptProperty key. An evaluator is built once, using the field
        /// passed on the first request, and is reused on every later lookup with an equal key.
        /// </summary>
        private Dictionary<ScriptProperty, IValueEvaluator<ValidationScriptResult>> _validationScriptEvaluators;

        internal CoreDataValidator(
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            ICoreDataObject coreDataObject,
            ScriptContextProvider scriptContextProvider)
        {
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _coreDataObject = coreDataObject;
            _scriptContextProvider = scriptContextProvider;
        }

        public async Task<IEnumerable<ValidationIssue>> ValidateDataObjectAsync(CoreDataValidationType validationTypes)
        {
            // A missing type definition or a missing field collection gives an empty result
            // instead of an error.
            var fieldDefinitions = _coreDataObject.ObjectTypeDefinition?.Fields?.Values;
            if (fieldDefinitions == null)
            {
                return Enumerable.Empty<ValidationIssue>();
            }

            var issues = new List<ValidationIssue>();
            // Each field is awaited in turn, so the issues come back grouped in field-definition
            // order.
            foreach (FieldDefinition fieldDefinition in fieldDefinitions)
            {
                issues.AddRange(await ValidateFieldAsync(fieldDefinition.FieldName, validationTypes));
            }

            return issues;
        }

        public async Task<IEnumerable<ValidationIssue>> ValidateFieldAsync(FieldName fieldName, CoreDataValidationType validationTypes)
        {
            return await ExecuteValidatorsAsync(_coreDataObject[fieldName], validationTypes);
        }

        private async Task<ValidationIssue[]> ExecuteValidatorsAsync(ICoreField coreField, CoreDataValidationType validationTypes)
        {
            // Fields whose right ranks below Read produce no issues at all, including no mandatory
            // error. This relies on the ordering of the FieldRight values.
            if (coreField.Right < FieldRight.Read)
            {
                return Array.Empty<ValidationIssue>();
            }

            var issues = new List<ValidationIssue>();
            // The two flags are checked separately. When both are set, script issues come first
            // and the metadata issue follows.
            if (validationTypes.HasFlag(CoreDataValidationType.Script))
            {
                issues.AddRange(await ExecuteValidationScriptsAsync(coreField));
            }
            if (validationTypes.HasFlag(CoreDataValidationType.Metadata))
            {
                // Metadata validation yields at most one issue per field, or null when the field
                // passes.
                var issue = ExecuteMetadataValidation(coreField);
                if (issue != null)
                {
                    issues.Add(issue);
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// The argument is the field name recorded at registration for the evaluator whose value
        /// changed.
        /// </summary>
        public event EventHandler<FieldName> FieldValidationDependencyChanged;

        public void RegisterToFieldValidationDependencyChanges(FieldName fieldName)
        {
            // Enumerating here also creates and caches any evaluators that do not exist yet.
            foreach (IValueEvaluator<ValidationScriptResult> validationScriptEvaluator in GetValidationScriptEvaluators(_coreDataObject[fieldName]))
            {
                if (_listenedValidationScriptEvaluatorsToFields == null)
                {
                    _listenedValidationScriptEvaluatorsToFields = new Dictionary<IValueEvaluator, FieldName>();
                }

                // The check prevents a second subscription. An evaluator already tracked keeps its
                // first field name, even if it is registered again under another field.
                if (!_listenedValidationScriptEvaluatorsToFields.ContainsKey(validationScriptEvaluator))
                {
                    validationScriptEvaluator.ValueChanged += OnValidationScriptValueChanged;
                    _listenedValidationScriptEvaluatorsToFields[validationScriptEvaluator] = fieldName;
                }
            }
        }

        public void UnregisterFromFieldValidationDependencyChanges(FieldName fieldName)
        {
            if (_listenedValidationScriptEvaluatorsToFields == null)
            {
                return;
            }

            // The evaluators are removed from the map whichever field they were recorded under.
            // Removing a key that is not present leaves the dictionary unchanged.
            foreach (IValueEvaluator<ValidationScriptResult> validationScriptEvaluator in GetValidationScriptEvaluators(_coreDataObject[fieldName]))
            {
                _listenedValidationScriptEvaluatorsToFields.Remove(validationScriptEvaluator);
                validationScriptEvaluator.ValueChanged -= OnValidationScriptValueChanged;
            }
        }

        /// <summary>
        /// Changes from evaluators that are no longer in the map raise nothing.
        /// </summary>
        private void OnValidationScriptValueChanged(IValueEvaluator valueEvaluator)
        {
            if (_listenedValidationScriptEvaluatorsToFields != null && _listenedValidationScriptEvaluatorsToFields.TryGetValue(valueEvaluator, out FieldName fieldName))
            {
                RaiseFieldValidationDependencyChanged(fieldName);
            }
        }

        private void RaiseFieldValidationDependencyChanged(FieldName fieldName)
        {
            FieldValidationDependencyChanged?.Invoke(this, fieldName);
        }

        private async Task<IEnumerable<ValidationIssue>> ExecuteValidationScriptsAsync(ICoreField coreField)
        {
            List<ValidationIssue> issues = null;

            foreach (IValueEvaluator<ValidationScriptResult> scriptPropertyEvaluator in GetValidationScriptEvaluators(coreField))
            {
                // A null result means the script passed. A non-null result becomes an issue that
                // carries the field caption together with the script's own level and message.
                ValidationScriptResult scriptResult = await scriptPropertyEvaluator.GetValueAsync();
                if (scriptResult != null)
                {
                    // The list is allocated only when the first issue appears, so a field that
                    // passes returns the shared empty sequence.
                    issues ??= new List<ValidationIssue>();
                    issues.Add(new ValidationIssue(coreField.Caption, scriptResult.Level, scriptResult.Message));
                }
            }

            return issues ?? Enumerable.Empty<ValidationIssue>();
        }

        private IEnumerable<IValueEvaluator<ValidationScriptResult>> GetValidationScriptEvaluators(ICoreField coreField)
        {
            // A null definition, a null array or an empty array ends the iterator. Because the
            // method is lazy, evaluators are only fetched or created as the caller enumerates.
            ScriptProperty[] validations = coreField.Definition?.Validations;
            if (validations == null || !validations.Any())
            {
                yield break;
            }
            foreach (ScriptProperty scriptProperty in validations)
            {
                yield return GetScriptPropertyEvaluator(scriptProperty, coreField);
            }
        }

        private IValueEvaluator<ValidationScriptResult> GetScriptPropertyEvaluator(ScriptProperty scriptProperty, ICoreField coreField)
        {
            if (_validationScriptEvaluators == null)
            {
                _validationScriptEvaluators = new Dictionary<ScriptProperty, IValueEvaluator<ValidationScriptResult>>();
            }

            if (!_validationScriptEvaluators.TryGetValue(scriptProperty, out IValueEvaluator<ValidationScriptResult> evaluator))
            {
                // The evaluator is built from a copy of the property that has the field added to
                // its inputs, with default options and null as the last argument.
                evaluator = _scriptEvaluatorFactory.CreateForScriptProperty<ValidationScriptResult>(_scriptContextProvider, CreateScriptPropertyWithFieldInput(scriptProperty, coreField.FieldName), ScriptEvaluatorOptions.Default, null);
                _validationScriptEvaluators[scriptProperty] = evaluator;
            }

            return evaluator;
        }

        /// <summary>
        /// Makes the validated field one of the script's global inputs. For example, inputs [A] for
        /// field B give a new property with inputs [A, B] and the same source and imports.
        /// </summary>
        private ScriptProperty CreateScriptPropertyWithFieldInput(ScriptProperty scriptProperty, string fieldName)
        {
            if (scriptProperty.Inputs is ScriptContextItemInputsProperty)
            {
                return scriptProperty;
            }

            // Inputs of any other kind, including null, are returned unchanged. So are global
            // inputs that already list the field.
            if (!(scriptProperty.Inputs is ScriptGlobalInputsProperty globalInputs) || globalInputs.Ids.Contains(fieldName))
            {
                return scriptProperty;
            }

            ScriptInputsProperty.ScriptInputIdCollection ids =
                new ScriptInputsProperty.ScriptInputIdCollection(globalInputs.Ids.Append(fieldName));
            return new ScriptProperty(scriptProperty.Source, new ScriptGlobalInputsProperty(ids), scriptProperty.Imports);
        }

        private ValidationIssue ExecuteMetadataValidation(ICoreField coreField)
        {
            return CoreFieldValidator.Create(coreField).Validate();
        }

        private abstract class CoreFieldValidator
        {
            protected readonly ICoreField Field;

            /// <summary>
            /// A field with no definition gets the simple validator, whose Validate returns no issue
            /// for it.
            /// </summary>
            public static CoreFieldValidator Create(ICoreField coreField)
            {
                // Currency and Decimal share the decimal validator. Any other type, and a null
                // definition, get the simple validator.
                switch (coreField.Definition?.FieldType)
                {
                    case FieldType.Int:
                        return new NumericCoreFieldValidator<int>(coreField, new IntegerRangeValidator(coreField.Definition));
                    case FieldType.Long:
                        return new NumericCoreFieldValidator<long>(coreField, new LongRangeValidator(coreField.Definition));
                    case FieldType.Currency:
                    case FieldType.Decimal:
                        return new NumericCoreFieldValidator<decimal>(coreField, new DecimalRangeValidator(coreField.Definition));
                    default:
                        return new SimpleCoreFieldValidator(coreField);
                }
            }

            protected CoreFieldValidator(ICoreField field)
            {
                Field = field;
            }

            /// <summary>
            /// Mandatory is checked before Recommended, so an empty field that has both flags
            /// reports only the error.
            /// </summary>
            public virtual ValidationIssue Validate()
            {
                if (Field.Definition == null)
                {
                    return null;
                }

                if (Field.Definition.Mandatory && !HasValue())
                {
                    return new ValidationIssue(Field.Caption, ValidationIssueLevel.Error, Strings.SublabelForSkippedMandatoryField);
                }

                if (Field.Definition.Recommended && !HasValue())
                {
                    return new ValidationIssue(Field.Caption, ValidationIssueLevel.Warning, Strings.SublabelForSkippedRecommendedField);
                }

                return null;
            }

            protected abstract bool HasValue();
        }

        /// <summary>
        /// Range checks run only after the mandatory and recommended checks in the base class have
        /// passed.
        /// </summary>
        private class NumericCoreFieldValidator<T> : CoreFieldValidator where T : struct, IComparable<T>
        {
            private readonly NumericRangeValidatorBase<T> _validator;

            public NumericCoreFieldValidator(ICoreField coreField, NumericRangeValidatorBase<T> validator) : base(coreField)
            {
                _validator = validator;
            }

            public override ValidationIssue Validate()
            {
                ValidationIssue issue = base.Validate();
                if (issue != null)
                {
                    return issue;
                }

                (NumericRangeValidationResult result, T t) = _validator.Validate(Field.GetValue<T?>());
                // The validator's result selects the message, and the value it returns is
                // formatted into that message. Any other result, including a pass, gives no issue.
                switch (result)
                {
                    case NumericRangeValidationResult.LessThanMinimum:
                        return new ValidationIssue(Field.Caption, ValidationIssueLevel.Error, string.Format(Strings.ValidationIssueFieldValueSmallerThanMinimum, t));
                    case NumericRangeValidationResult.GreaterThanMaximum:
                        return new ValidationIssue(Field.Caption, ValidationIssueLevel.Error, string.Format(Strings.ValidationIssueFieldValueLargerThanMaximum, t));
                    default:
                        return null;
                }
            }

            /// <summary>
            /// The value is read as a nullable T, and null counts as no value.
            /// </summary>
            protected override bool HasValue() => Field.GetValue<T?>().HasValue;
        }

        private class SimpleCoreFieldValidator : CoreFieldValidator
        {
            public SimpleCoreFieldValidator(ICoreField field) : base(field)
            {
            }

            protected override bool HasValue()
            {
                // Field.Definition is not null here, because the base Validate returns early when
                // it is null and before any call to HasValue.
                object value = Field.GetValue<object>();
                switch (Field.Definition.FieldType)
                {
                    case FieldType.Text:
                        // For text, both null and the empty string count as missing, while
                        // whitespace counts as a value. Every other type only needs a non-null
                        // value.
                        return value is string stringValue && !string.IsNullOrEmpty(stringValue);
                    default:
                        return value != null;
                }
            }
        }
    }
}
