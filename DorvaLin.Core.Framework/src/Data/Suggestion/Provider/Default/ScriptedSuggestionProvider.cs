/*
 * Produces suggestions for a field by evaluating a script that returns an array of values and
 * turning each value into a possible value, taken from a wrapped provider or created as a custom
 * value. Instances come either from a field definition, which builds the evaluator and reads
 * dependencies from the script's global inputs, or from an existing evaluator; in both cases the
 * wrapped provider's dependencies are merged in. Change notification is set up lazily: the first
 * Changed subscriber creates an EventCoordinator that links the evaluator's ValueChanged to
 * Changed. Every GetSuggestions call queries the wrapped provider first, and a reentrancy flag
 * makes nested calls return only those wrapped suggestions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Events;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data.Field;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider.Default
{
    public class ScriptedSuggestionProvider : SuggestionProviderBase, IInternalSuggestionProvider
    {
        /// <summary>
        /// Reported when there is no wrapped provider or the wrapped provider returns null.
        /// </summary>
        private const PossibleValueCardinality DEFAULT_CARDINALITY = PossibleValueCardinality.ZeroToN;

        /// <summary>
        /// Not readonly because UpdateMutableFieldDefinition replaces it; FieldName, value
        /// conversion and the selection-list check all read the current definition.
        /// </summary>
        private IFieldDefinition _fieldDefinition;
        private readonly ISuggestionProvider _wrappedSuggestionProvider;
        private readonly DorvaLin.Core.Framework.Common.Evaluators.IValueEvaluator<object[]> _suggestionScriptEvaluator;

        /// <summary>
        /// Set while the script is being evaluated, so a nested GetSuggestions call made during
        /// evaluation returns the wrapped suggestions instead of evaluating the script again.
        /// </summary>
        private bool _isGettingSuggestions;

        /// <summary>
        /// Null until the first Changed subscription, which is why remove and OnScriptValueChanged
        /// use null-conditional access.
        /// </summary>
        private EventCoordinator _changedEventCoordinator;

        
        /// <summary>
        /// User fields are excluded, so both factory methods return null for them.
        /// </summary>
        internal static bool SupportsField(IFieldDefinition fieldDefinition)
        {
            return !fieldDefinition.IsUserField();
        }

        internal static IInternalSuggestionProvider CreateFromDefinition(
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            ObjectTypeName objectTypeName, 
            IFieldDefinition fieldDefinition,
            ISuggestionProvider wrappedSuggestionProvider,
            ScriptContextProvider scriptContextProvider)
        {
            if (!SupportsField(fieldDefinition))
            {
                return null;
            }

            var suggestionScriptEvaluator = scriptEvaluatorFactory.CreateForScriptProperty<object[]>(
                scriptContextProvider, 
                fieldDefinition.SuggestionScript);

            // Only a ScriptGlobalInputsProperty as the script's inputs contributes dependencies; a
            // null script or any other inputs type yields DependentDataReferences.Empty.
            var dependentDataReferences = ResolveScriptDependencies(fieldDefinition.SuggestionScript);

            return new ScriptedSuggestionProvider(
                objectTypeName,
                fieldDefinition,
                suggestionScriptEvaluator,
                wrappedSuggestionProvider,
                dependentDataReferences);
        }

        /// <summary>
        /// Wraps the field's current suggestion provider and declares no script dependencies, so
        /// Dependencies end up being only the wrapped provider's.
        /// </summary>
        public static ISuggestionProvider CreateFromEvaluator(
            ICoreField coreField,
            Common.Evaluators.IValueEvaluator<object[]> suggestionScriptEvaluator)
        {
            if (!SupportsField(coreField.Definition))
            {
                return null;
            }

            return new ScriptedSuggestionProvider(
                coreField.CoreDataObject.ObjectTypeName,
                coreField.Definition,
                suggestionScriptEvaluator, 
                coreField.SuggestionProvider,
                DependentDataReferences.Empty);
        }


        private static DependentDataReferences ResolveScriptDependencies(DSL.Model.Widget.Property.ScriptProperty suggestionScriptProperty)
        {
            if (suggestionScriptProperty?.Inputs is DSL.Model.Widget.Property.ScriptGlobalInputsProperty globalInputsProperty)
            {
                return globalInputsProperty.Ids.ToDependentDataReferences();
            }

            return DependentDataReferences.Empty;
        }
        

        public override ObjectTypeName ObjectTypeName { get; }

        public override FieldName FieldName => _fieldDefinition.FieldName;

        /// <summary>
        /// Without a wrapped provider custom values are allowed, so every converted script value
        /// becomes a custom possible value.
        /// </summary>
        public override bool CustomValueAllowed => _wrappedSuggestionProvider?.CustomValueAllowed ?? true;

        public override DependentDataReferences Dependencies { get; }
        
        public override event EventHandler Changed
        {
            add
            {
                if (_changedEventCoordinator == null)
                {
                    // The coordinator receives RegisterToChanges and UnregisterFromChanges, which
                    // attach and detach this provider's handler on the evaluator's ValueChanged.
                    _changedEventCoordinator =new EventCoordinator(this, RegisterToChanges, UnregisterFromChanges);
                }

                _changedEventCoordinator.Add(value);
            }

            remove
            {
                _changedEventCoordinator?.Remove(value);
            }
        }


        private ScriptedSuggestionProvider(
            ObjectTypeName objectTypeName,
            IFieldDefinition fieldDefinition,
            DorvaLin.Core.Framework.Common.Evaluators.IValueEvaluator<object[]> suggestionScriptEvaluator,
            ISuggestionProvider wrappedSuggestionProvider,
            DependentDataReferences scriptDependencies)
        {
            ObjectTypeName = objectTypeName;
            _fieldDefinition = fieldDefinition;
            _suggestionScriptEvaluator = suggestionScriptEvaluator;
            _wrappedSuggestionProvider = wrappedSuggestionProvider;

            // The script's dependencies are combined with the wrapped provider's, so a change in
            // either set is reported through Dependencies.
            Dependencies = wrappedSuggestionProvider?.Dependencies != null
                    ? scriptDependencies.Merge(wrappedSuggestionProvider.Dependencies)
                    : scriptDependencies;
        }

        private void RegisterToChanges()
        {
            _suggestionScriptEvaluator.ValueChanged += OnScriptValueChanged;
        }

        private void UnregisterFromChanges()
        {
            _suggestionScriptEvaluator.ValueChanged -= OnScriptValueChanged;
        }

        private void OnScriptValueChanged(DorvaLin.Core.Framework.Common.Evaluators.IValueEvaluator valueEvaluator)
        {
            // The evaluator argument is ignored; any script value change is raised as Changed with
            // EventArgs.Empty.
            _changedEventCoordinator?.Invoke(EventArgs.Empty);
        }


        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return _wrappedSuggestionProvider?.GetCardinality(dataObject, fieldDefinition, dependentFields) ?? DEFAULT_CARDINALITY;
        }

        public override IPossibleValueCollection GetSuggestions(
            IDataObject dataObject, 
            IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            var wrappedSuggestions = GetWrappedSuggestions(dataObject, fieldDefinition, dependentFields);

            // Reentrant call: the script is skipped, and a null wrapped result is turned into an
            // empty collection.
            if (_isGettingSuggestions)
            {
                return wrappedSuggestions ?? PossibleValues.Empty;
            }

            _isGettingSuggestions = true;

            try
            {
                var scriptPossibleValues = GetScriptSuggestionValues(wrappedSuggestions);

                // Duplicates are removed with Distinct, using the possible values' own equality,
                // before the filter is applied.
                scriptPossibleValues = FilterUnsupportedSuggestions(scriptPossibleValues.Distinct(), wrappedSuggestions);

                return new PossibleValues(scriptPossibleValues);
            }
            finally
            {
                // Reset in finally so that a script exception does not leave the guard set and
                // block later evaluations.
                _isGettingSuggestions = false;
            }
        }

        private IEnumerable<IPossibleValue> FilterUnsupportedSuggestions(IEnumerable<IPossibleValue> suggestions, IPossibleValueCollection supportedSuggestions)
        {
            // Filtering happens only when custom values are disallowed and wrapped suggestions
            // exist; it also drops ScriptPossibleValue entries that the wrapped collection does
            // not contain.
            return CustomValueAllowed || supportedSuggestions == null
                    ? suggestions
                    : suggestions.Intersect(supportedSuggestions);
        }

        private IEnumerable<IPossibleValue> GetScriptSuggestionValues(IPossibleValueCollection wrappedSuggestions)
        {
            // A null script result gives an empty sequence, and NotNull drops values that could
            // not be mapped to a possible value.
            var result = _suggestionScriptEvaluator.GetValue()?.Select(value => GetScriptPossibleValue(value, wrappedSuggestions)).NotNull();

            return result ?? Enumerable.Empty<IPossibleValue>();
        }

        private IPossibleValue GetScriptPossibleValue(object value, IPossibleValueCollection wrappedSuggestions)
        {
            // A ScriptPossibleValue is used as it is, with no conversion or lookup.
            if (value is ScriptPossibleValue scriptPossibleValue)
            {
                return scriptPossibleValue.PossibleValue;
            }

            // Converting to the field's simple value type makes the database-value lookup compare
            // values of the same type.
            value = ScriptValueConverter.ConvertValue(value, _fieldDefinition.GetSimpleValueType());

            // For selection value lists a string is treated as a display id, and a failed lookup
            // returns null even when custom values are allowed, because this branch returns before
            // the custom fallback.
            if (_fieldDefinition.FieldTypeName == "SELECTIONVALUELIST")
            {
                if (value is string displayId)
                {
                    return wrappedSuggestions?.FindByDisplayId(displayId);
                }
            }

            var foundPossibleValue = wrappedSuggestions?.FindByDatabaseValue(value);

            // Example: the script returns 42 and the wrapped collection has no entry for it; with
            // custom values allowed it becomes a custom value 42, otherwise null is returned and
            // later dropped.
            if (foundPossibleValue == null && CustomValueAllowed)
            {
                foundPossibleValue = PossibleValue.CreateCustom(value);
            }

            return foundPossibleValue;
        }

        private IPossibleValueCollection GetWrappedSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return _wrappedSuggestionProvider?.GetSuggestions(dataObject, fieldDefinition, dependentFields);
        }


        /// <summary>
        /// Does not run the script; it looks the value up in the wrapped suggestions only, and
        /// returns null when there is no wrapped provider.
        /// </summary>
        public IPossibleValue GetSuggestionByDatabaseValue(
            IDataObject dataObject, 
            IFieldDefinition fieldDefinition, 
            IDependentFields dependentFields,
            object databaseValue)
        {
            var wrappedSuggestions = GetWrappedSuggestions(dataObject, fieldDefinition, dependentFields);
            return wrappedSuggestions?.FindByDatabaseValue(databaseValue);
        }

        /// <summary>
        /// Affects later calls only; the evaluator and Dependencies that were fixed at construction
        /// are kept.
        /// </summary>
        public void UpdateMutableFieldDefinition(IFieldDefinition fieldDefinition)
        {
            _fieldDefinition = fieldDefinition;
        }
    }
}
