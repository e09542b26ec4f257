/*
 * Validates the fields of one data object by running their validation scripts and caches the
 * resulting issues per field. RegisterField records which fields each script reads and subscribes
 * once to each such input field's ValueChanged event. A change there clears the cached issues of
 * every dependent field and reports that field through the shared static callback. ValidateField
 * fills the cache on demand, while ValidateDataObject walks the object's type definition and
 * reuses cached issues where present. A null issue array means not yet computed; an empty array
 * means computed with no issues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Library;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    internal class CoreDataValidator
    {
        private readonly IScriptFactory _scriptFactory;
        private readonly ICoreDataObject _coreDataObject;
        /// <summary>
        /// Read on the first script execution, so no script context is created until something is
        /// actually validated.
        /// </summary>
        private readonly Lazy<IScriptContext> _scriptContextLazy;

        internal static void SetValidationStateChangeAction(Action<CoreField> validationStateChangeAction)
        {
            _validationStateChangeAction = validationStateChangeAction;
        }

        internal CoreDataValidator(IScriptFactory scriptFactory, ICoreDataObject coreDataObject, Lazy<IScriptContext> scriptContextLazy)
        {
            _scriptFactory = scriptFactory;
            _coreDataObject = coreDataObject;
            _scriptContextLazy = scriptContextLazy;
        }

        /// <summary>
        /// Shared by every validator instance and invoked whenever a field's cached issues are
        /// discarded; it is set through SetValidationStateChangeAction.
        /// </summary>
        private static Action<CoreField> _validationStateChangeAction;
        /// <summary>
        /// Holds entries only for fields registered with at least one validation script.
        /// </summary>
        private readonly IDictionary<FieldName, CoreFieldValidationState> _validationStates =
            new Dictionary<FieldName, CoreFieldValidationState>();
        /// <summary>
        /// Maps an input field to the fields whose validation reads it; for example, a script on
        /// Total that reads Price and Qty gives Price → {Total} and Qty → {Total}.
        /// </summary>
        private readonly IDictionary<FieldName, ISet<FieldName>> _inputFieldMap =
            new Dictionary<FieldName, ISet<FieldName>>();

        internal void RegisterField(CoreField coreField)
        {
            // A null field, definition or validation list, or an empty list, registers nothing.
            var validationScripts = coreField?.Definition?.Validations;

            if (validationScripts == null || !validationScripts.Any())
            {
                return;
            }

            // Registering the same field again replaces its state, which also drops any cached
            // issues.
            _validationStates[coreField.FieldName] = new CoreFieldValidationState(coreField, validationScripts);

            foreach (var validationScript in validationScripts)
            {
                var inputFieldNames = validationScript.Inputs?.GlobalFields;

                // A script without declared global inputs is treated as depending on its own
                // field, so edits to that field invalidate it.
                if (inputFieldNames == null || !inputFieldNames.Any())
                {
                    inputFieldNames = new [] { coreField.FieldName };
                }

                foreach (var inputFieldName in inputFieldNames)
                {
                    RegisterInputField(coreField.FieldName, inputFieldName);
                }
            }
        }

        private void RegisterInputField(FieldName fieldName, FieldName inputFieldName)
        {
            // find input field list or create if necessary
            ISet<FieldName> fieldNames;
            // Subscribes only when the input field is seen for the first time, so each input field
            // gets one handler however many fields depend on it.
            if (!_inputFieldMap.TryGetValue(inputFieldName, out fieldNames))
            {
                fieldNames = new HashSet<FieldName>();
                _inputFieldMap[inputFieldName] = fieldNames;

                _coreDataObject[inputFieldName].ValueChanged += OnInputFieldValueChanged;
            }

            // The set ignores duplicates, so several scripts of one field that read the same input
            // still invalidate that field once per change.
            fieldNames.Add(fieldName);
        }

        private void OnInputFieldValueChanged(object sender, ValueChangedEventArgs valueChangedEventArgs)
        {
            var inputFieldName = valueChangedEventArgs.FieldName;

            // Events without a field name, and events for fields that no script reads, are
            // ignored.
            if (string.IsNullOrEmpty((string)inputFieldName))
            {
                return;
            }

            ISet<FieldName> fieldNames;
            if (!_inputFieldMap.TryGetValue(inputFieldName, out fieldNames))
            {
                return;
            }

            foreach (var fieldName in fieldNames)
            {
                InvalidateIssues(fieldName);
            }
        }

        private void InvalidateIssues(FieldName fieldName)
        {
            var validationState = GetValidationState(fieldName);

            // Notifies only when issues had been cached. A field never validated, or already
            // invalidated, stays silent, so repeated edits report it once until it is validated
            // again.
            if (validationState?.Issues == null)
            {
                return;
            }

            validationState.Issues = null;
            _validationStateChangeAction.Invoke(validationState.Field);
        }

        private CoreFieldValidationState GetValidationState(FieldName fieldName)
        {
            CoreFieldValidationState validationState;
            if (string.IsNullOrEmpty((string)fieldName) || !_validationStates.TryGetValue(fieldName, out validationState))
            {
                return null;
            }

            return validationState;
        }

        /// <summary>
        /// Cache entry per field: the field, its scripts and the last computed issues, which are
        /// null until computed or after invalidation.
        /// </summary>
        private class CoreFieldValidationState
        {
            internal CoreField Field { get; }
            internal DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty[] Scripts { get; }
            internal ValidationIssue[] Issues { get; set; }

            public CoreFieldValidationState(CoreField coreField, DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty[] scripts)
            {
                Field = coreField;
                Scripts = scripts;
            }
        }

        /// <summary>
        /// Lazy iterator: scripts run only as the result is enumerated, one field at a time in
        /// definition order.
        /// </summary>
        internal IEnumerable<ValidationIssue> ValidateDataObject()
        {
            var fields = _coreDataObject.ObjectTypeDefinition?.Fields?.Values;

            if (fields == null)
            {
                yield break;
            }

            foreach (var field in fields)
            {
                var validationScripts = field.Validations;

                if (validationScripts == null || !validationScripts.Any())
                {
                    continue;
                }

                var fieldName = field.FieldName;

                var coreField = _coreDataObject[fieldName];

                var validationState = GetValidationState(coreField.FieldName);

                // Issues computed here for uncached fields are returned but not stored, so later
                // calls run the scripts again until ValidateField caches them.
                var validationIssues = validationState?.Issues ??
                                       ExecuteValidators(coreField, validationScripts);

                foreach (var validationIssue in validationIssues)
                {
                    yield return validationIssue;
                }
            }
        }

        internal IEnumerable<ValidationIssue> ValidateField(FieldName fieldName)
        {
            var validationState = GetValidationState(fieldName);

            if (validationState == null)
            {
                return Enumerable.Empty<ValidationIssue>();
            }

            // Computes once and stores the array; later calls return the same array until an input
            // change resets it to null.
            if (validationState.Issues == null)
            {
                validationState.Issues = ExecuteValidators(validationState.Field,
                                                           validationState.Scripts);
            }

            return validationState.Issues;
        }

        private ValidationIssue[] ExecuteValidators(ICoreField coreField, IEnumerable<DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty> validationScripts)
        {
            // Scripts whose evaluation yields no issue are dropped, so a field that passes every
            // script gets an empty, non-null array.
            return validationScripts.Select(validationScript => ExecuteValidationScript(coreField,
                                                                                         validationScript))
                                    .Where(validationIssue => validationIssue != null)
                                    .ToArray();
        }

        private ValidationIssue ExecuteValidationScript(ICoreField coreField,
                                                        DorvaLin.Core.DSL.Model.Widget.Property.IScriptProperty validationScript)
        {
            // A new script instance is built for every run; only its evaluation sits inside the
            // try block, so exceptions thrown while creating it reach the caller.
            var scriptInstance = _scriptFactory.CreateScriptInstance(validationScript.Source, _scriptContextLazy.Value);

            try
            {
                var result = scriptInstance.Evaluate<ValidationScriptResult>();

                // A non-null result becomes an issue that carries the field's caption together
                // with the script's level and message.
                if (result != null)
                {
                    return new ValidationIssue(coreField.Caption, result.Level, result.Message);
                }

                return null;
            }
            catch (ScriptException)
            {
                // A ScriptException during evaluation counts as no issue for this script.
                return null;
            }
        }
    }
}
