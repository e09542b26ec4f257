/*
 * Wraps another field handler and replaces its value with the result of a script, falling back to
 * the wrapped value when the script yields nothing or its result cannot be converted. GetValue
 * runs the script and converts the result to the field's value type. When the wrapped right is
 * numerically above FieldRight.Full, it writes the result back through the wrapped handler and
 * serves later reads from there until a dependency change clears that cache. The input state is
 * always Disabled and SetValue drops writes. The script instance is created on first use and
 * reused.
 */
using System;
using System.Linq;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Data;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Scripting.Data.Field;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    internal sealed class ScriptedFieldHandler : IDependentFieldHandler
    {
        private static readonly ILogger Logger = LogManager.Get<ScriptedFieldHandler>();

        /// <summary>
        /// Built from the script's input ids when its inputs are a ScriptGlobalInputsProperty;
        /// otherwise empty.
        /// </summary>
        public DependentDataReferences Dependencies { get; }

		public FieldInputState? InputStateOverride => FieldInputState.Disabled;
		
		private readonly IFieldHandler _wrappedFieldHandler;
        private readonly ScriptContextProvider _scriptContextProvider;
        private readonly DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty _scriptProperty;
        
        private IScriptInstance _scriptInstance;
        /// <summary>
        /// True after a calculation made while the wrapped right is above FieldRight.Full; GetValue
        /// then returns the wrapped handler's value without running the script.
        /// </summary>
        private bool _useCachedValue;

        /// <summary>
        /// Set while writing back to the wrapped handler, so a read caused by that write does not
        /// start another write.
        /// </summary>
        private bool _applyingValue;

        public ScriptedFieldHandler(
            IFieldHandler wrappedFieldHandler,
            ScriptContextProvider scriptContextProvider,
            DorvaLin.Core.DSL.Model.Widget.Property.ScriptProperty scriptProperty)
        {
            _wrappedFieldHandler = wrappedFieldHandler;
            _scriptContextProvider = scriptContextProvider;
            _scriptProperty = scriptProperty;

            if (_scriptProperty.Inputs is DorvaLin.Core.DSL.Model.Widget.Property.ScriptGlobalInputsProperty scriptProperties)
            {
                Dependencies = scriptProperties.Ids.ToDependentDataReferences();
            }
            else
            {
                Dependencies = DependentDataReferences.Empty;
            }
        }
        
        public bool IsLocked(IFieldHandlerField field)
        {
            return _wrappedFieldHandler.IsLocked(field);
        }
        
        /// <summary>
        /// Caps the wrapped right at FieldRight.Full by numeric value; the uncapped right still
        /// decides write-back and caching.
        /// </summary>
        public FieldRight GetRight(IFieldHandlerField field)
        {
            FieldRight wrappedFieldRight = GetWrappedFieldRight(field);

            if ((int) wrappedFieldRight > (int) FieldRight.Full)
            {
                return FieldRight.Full;
            }

	        return wrappedFieldRight;
        }

        public T GetValue<T>(IFieldHandlerField field)
        {
            if (_useCachedValue)
            {
                return GetWrappedFieldValue<T>(field);
            }

            // A failed or empty evaluation leaves the wrapped handler's current value visible.
            if (!TryCalculateValue(field.Definition, out T calculatedValue))
            {
                return GetWrappedFieldValue<T>(field);
            }

            // Store first, then mark the cache only when the write-back ran, so a later read
            // returns the stored value, which matches the calculated one.
            SetWrappedFieldValueIfNeeded(field, calculatedValue);
            _useCachedValue = (int) GetWrappedFieldRight(field) > (int) FieldRight.Full;
            return calculatedValue;
        }

        public void SetValue<T>(IFieldHandlerField field, T value)
        {
            return;
        }

        public void OnDependencyChanged(
            IFieldHandlerField field,
            DependentDataType changedDependencyType,
            ValueChangedEventArgs dependentFieldValueChangedEventArgs)
        {
            // Clearing the flag first makes the read caused by the notification run the script
            // again.
            _useCachedValue = false;
            field.TriggerValueChangedWithoutOldValue();
        }

        private FieldRight GetWrappedFieldRight(IFieldHandlerField field)
        {
            return _wrappedFieldHandler.GetRight(field);
        }

        /// <summary>
        /// Use only after calling <see cref="TryCalculateValue{T}"/> first.
        /// </summary>
        private void SetWrappedFieldValueIfNeeded<T>(IFieldHandlerField field, T value)
        {
            if (_applyingValue)
            {
                // Cannot currently handle dependency on our own value. Just prevent infinite recursion of getter/setter.
                return;
            }

            // GetValue uses this same test to decide whether to cache.
            FieldRight right = GetWrappedFieldRight(field);
            if ((int) right <= (int) FieldRight.Full)
            {
                return;
            }

            // The finally block clears the guard even if the wrapped setter throws, so later
            // writes are not blocked.
            try
            {
                _applyingValue = true;
                SetWrappedFieldValue(field, value);
            }
            finally
            {
                _applyingValue = false;
            }
        }

        private void SetWrappedFieldValue<T>(IFieldHandlerField field, T newValue)
        {
            T currentValue = GetWrappedFieldValue<T>(field);

            // Skips the write when both values are null or the current value Equals the new one.
            // For example, current 5 and new 5 skip, while current null and new 5 write.
            if ((currentValue != null || newValue == null) && (currentValue == null || currentValue.Equals(newValue)))
            {
                return;
            }

            _wrappedFieldHandler.SetValue(field, newValue);
        }
        
        private T GetWrappedFieldValue<T>(IFieldHandlerField field)
        {
            return _wrappedFieldHandler.GetValue<T>(field);
        }
        
        /// <summary>
        /// Returns true with a default value when the field definition has no script source; false
        /// makes GetValue use the wrapped value. The emptiness check reads the field definition's
        /// script, while the instance is built from the constructor's script property.
        /// </summary>
        private bool TryCalculateValue<T>(IFieldDefinition fieldDefinition, out T value)
        {
            value = default;

            if (string.IsNullOrEmpty(fieldDefinition.Script?.Source))
            {
                value = ScriptValues.CreateDefaultValue<T>();
                return true;
            }

            if (_scriptInstance == null)
            {
                _scriptInstance = _scriptContextProvider().CreateScriptInstance(_scriptProperty.Source);
            }

            // An evaluation that yields no value counts as a failed calculation.
            if (!_scriptInstance.Evaluate<object>(null).TryGet(out var fieldObjectValue))
            {
                return false;
            }

            try
            {
                value = ConvertFromScriptResult<T>(fieldDefinition, fieldObjectValue);
                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(
                    $"Failed converting field script result from {fieldObjectValue?.GetType().Name} to {typeof(T).Name}",
                    exception);
                return false;
            }
        }

        /// <summary>
        /// Chooses the conversion by the field's value types. Having neither type gives the
        /// default. An ISuggestedValue field turns null into the default and object arrays or
        /// ScriptPossibleValue results into database values. Any other result goes on to the
        /// simple-type conversion only after a check that the field is not a selection value list,
        /// which throws.
        /// </summary>
        private T ConvertFromScriptResult<T>(IFieldDefinition fieldDefinition, object fieldObjectValue)
        {
		    Type simpleValueType = fieldDefinition.GetSimpleValueType();
            Type complexValueType = fieldDefinition.GetComplexValueType();

            if (complexValueType == null && simpleValueType == null)
            {
                return ScriptValues.CreateDefaultValue<T>();
            }

            if (complexValueType == typeof(ISuggestedValue))
            {
                if (fieldObjectValue == null)
                {
                    return ScriptValues.CreateDefaultValue<T>();
                }

                if (fieldObjectValue.GetType() == typeof(object[]) ||
                    fieldObjectValue.GetType() == typeof(ScriptPossibleValue))
                {
                    return (T) ConvertFromSuggestedValueResult(fieldDefinition, fieldObjectValue);
                }

                EnsureSuggestedFieldAllowsAnyObjects(fieldDefinition);
            }

            if (simpleValueType != null)
            {
                return (T) ScriptValueConverter.ConvertValue(fieldObjectValue, simpleValueType);
            }

            return ScriptValues.CreateDefaultValue<T>();
        }

        private object ConvertFromSuggestedValueResult(IFieldDefinition fieldDefinition, object fieldObjectValue)
        {
            // An empty sequence gives the field's default value and one element is converted
            // alone. Several are converted one by one, turned into strings, stripped of empty ones
            // and joined with commas: possible values with database values 3 and 7 give "3,7".
            if (fieldObjectValue is System.Collections.IEnumerable valueEnumerable)
            {
                object[] valueArray = valueEnumerable.Cast<object>().ToArray();

                if (!valueArray.Any())
                {
                    return fieldDefinition.GetDefaultFieldValue();
                }

                if (valueArray.Length == 1)
                {
                    return ConvertFromSingleSuggestedValueResult(fieldDefinition, valueArray[0]);
                }

                return string.Join(",",
                    valueArray
                        .Select(val => ConvertFromSingleSuggestedValueResult(fieldDefinition, val))
                        .Select(val => val.ToString())
                        .Where(val => !string.IsNullOrEmpty(val)));
            }

            return ConvertFromSingleSuggestedValueResult(fieldDefinition, fieldObjectValue);
        }

        /// <summary>
        /// Possible values, plain or wrapped in ScriptPossibleValue, are stored by their database
        /// value. Any other object is kept as is, unless the field is a selection value list, which
        /// throws.
        /// </summary>
        private static object ConvertFromSingleSuggestedValueResult(IFieldDefinition fieldDefinition, object value)
        {
            if (value is LorleRix.DomainEntity.Schema.SelectionValueListFieldType.IPossibleValue possibleValue)
            {
                return possibleValue.GetDatabaseValue<object>();
            }

            if (value is ScriptPossibleValue scriptPossibleValue)
            {
                return scriptPossibleValue.PossibleValue.GetDatabaseValue<object>();
            }

            EnsureSuggestedFieldAllowsAnyObjects(fieldDefinition);
            return value;
        }

        private static void EnsureSuggestedFieldAllowsAnyObjects(IFieldDefinition fieldDefinition)
        {
            if (fieldDefinition.IsSelectionValueListField())
            {
                throw new ScriptInvalidFieldValueCalculationResultException(
                    "Script results other than ScriptPossibleValues are not allowed.");
            }
        }
    }
}
