/*
 * Lets scripts read, test and write a string-list field whose entries come from a suggestion list.
 * Each read fetches the field's ISuggestedValue anew and maps the selected entries to their
 * database values. Selection tests compare arguments by database value. Writes turn strings into
 * known or, where allowed, custom possible values and pass them to the field. Defaults and written
 * values can be given as several arguments or as one non-string collection, which ExtractValues
 * unwraps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Scripting.Interop;

using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	public class ScriptStringListSuggestCoreField : ScriptCoreFieldBase
	{
		public ScriptStringListSuggestCoreField(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreField coreField) : base(scriptExecutionOptionsProvider, coreField)
		{
			Values = new ScriptSuggestedValues(coreField.Definition.PossibleValues);
		}

		[ScriptObjectProperty("values")]
		public ScriptSuggestedValues Values { get; }

		/// <summary>
		/// Presence follows the accessor's HasValue flag, not whether any entry is selected.
		/// </summary>
		public override bool ValuePresent => GetSuggestedValueAccessor().HasValue;

		#region Getter

		[ScriptObjectMethod("get")]
		public object Get(params object[] defaultValues)
		{
			CheckReadAccess();
			IEnumerable values = GetValues();
			// GetValues returns null when there is no value, so the defaults are returned
			// unwrapped: get(["a","b"]) yields the inner array, while get("a","b") yields both
			// arguments.
			return values ?? ExtractValues(defaultValues);
		}

		[ScriptObjectMethod("tryGet")]
		public object TryGet(params object[] defaultValues)
		{
			try
			{
				return Get(defaultValues);
			}
			catch (ScriptDataObjectFieldAccessException)
			{
				// Only field access exceptions are caught; the defaults are then returned just as
				// Get returns them for a field without a value.
				return ExtractValues(defaultValues);
			}
		}

		[ScriptObjectMethod("getSingle")]
		public object GetSingle(object defaultValue = null)
		{
			CheckReadAccess();
			return GetSingleValue(defaultValue);
		}

		[ScriptObjectMethod("allSelected")]
		public bool AllSelected(params object[] values)
		{
			ISuggestedValue suggestedValue = GetSuggestedValueAccessor();

			// All over an empty argument list is true, so allSelected() returns true;
			// anySelected() returns false, which makes noneSelected() true.
			return values
				.All(value => ContainsValue(suggestedValue, value));
		}

		[ScriptObjectMethod("noneSelected")]
		public bool NoneSelected(params object[] values)
		{
			return !AnySelected(values);
		}

		[ScriptObjectMethod("anySelected")]
		public bool AnySelected(params object[] values)
		{
			ISuggestedValue suggestedValue = GetSuggestedValueAccessor();

			return values
				.Any(value => ContainsValue(suggestedValue, value));
		}

		[ScriptObjectMethod("isNotSelected")]
		public bool IsNotSelected(object value)
		{
			return !IsSelected(value);
		}

		[ScriptObjectMethod("isSelected")]
		public bool IsSelected(object value)
		{
			ISuggestedValue suggestedValue = GetSuggestedValueAccessor();
			return ContainsValue(suggestedValue, value);
		}

		private bool ContainsValue(ISuggestedValue suggestedValue, object value)
		{
			return suggestedValue.Values.Any(possibleValue => possibleValue.DatabaseValueEquals(value));
		}

		private object GetSingleValue(object defaultValue)
		{
			object[] values = GetValues();
			if (values == null || !values.Any())
				return defaultValue;

			// A selection ["a","b"] throws, ["a"] returns "a", and an empty or missing selection
			// returns the default.
			if (values.Length > 1)
			{
				throw new ScriptFieldNotSingleSelectException($"More than one value was selected on ${CoreField.FieldName}");
			}
			return values.Single();
		}

		private object[] GetValues()
		{
			ISuggestedValue suggestedValue = GetSuggestedValueAccessor();
			if (!suggestedValue.HasValue)
				return null;

			return suggestedValue.Values
				.Select(value => value.GetDatabaseValue<object>())
				.ToArray();
		}

		private ISuggestedValue GetSuggestedValueAccessor()
		{
			return CoreField.GetValue<ISuggestedValue>();
		}

		#endregion
		#region Setter

		[ScriptObjectMethod("set")]
		public void Set(params object[] values)
		{
			CheckDefinitionWriteAccess();

			// Definition write access is checked first; a field that is not writable is left
			// unchanged without an error.
			if (IsFieldWritable()) {
				SetValues(ExtractValues(values));
			}
		}

		[ScriptObjectMethod("trySet")]
		public void TrySet(params object[] values)
		{
			try
			{
				Set(values);
			}
			catch (ScriptDataObjectFieldAccessException)
			{
				// ignore
			}
		}

		private void SetValues(IEnumerable values)
		{
			ISuggestedValue suggestedValue = GetSuggestedValueAccessor();

			IEnumerable<IPossibleValue> newPossibleValues = CreatePossibleValues(suggestedValue, values);

			// CreatePossibleValues is lazy, so the possible values are built while this Distinct
			// is enumerated, and Distinct uses the possible values' own equality.
			suggestedValue.Set(newPossibleValues.Distinct());
		}

		private IEnumerable<IPossibleValue> CreatePossibleValues(ISuggestedValue suggestedValue, IEnumerable values)
		{
			// Values that cannot be mapped come back as null and are dropped silently instead of
			// failing the whole set.
			foreach (object value in values)
			{
				IPossibleValue possibleValue = CreatePossibleValue(suggestedValue, value);
				if (possibleValue != null)
					yield return possibleValue;
			}
		}

		private IPossibleValue CreatePossibleValue(ISuggestedValue suggestedValue, object value)
		{
			// Only strings can be matched, so numbers or other objects are skipped, as is every
			// value when the field has no possible-value list.
			if (!(value is string stringValue) || suggestedValue.PossibleValues == null)
				return null;
			
			IPossibleValue possibleValue = suggestedValue.PossibleValues?.FindByDatabaseValue(stringValue);
			// For example, "urgent" not found among the possible values becomes a custom value
			// only if the field allows custom values; otherwise it is dropped.
			if (possibleValue == null && suggestedValue.CanSetCustomPossibleValue)
			{
				possibleValue = PossibleValue.CreateCustom(stringValue);
			}

			return possibleValue;
		}

		#endregion

		public static bool CanHandleSuggestedFieldDefinition(IFieldDefinition fieldDefinition)
		{
			if (fieldDefinition == null)
				return false;

			return fieldDefinition.IsStringListSuggestField();
		}

		protected override bool IsSupportedField()
		{
			return CanHandleSuggestedFieldDefinition(CoreField.Definition);
		}
		
		private IEnumerable ExtractValues(object[] parameters)
		{
			// A lone string is kept as one value rather than enumerated character by character,
			// because string is itself IEnumerable.
			if (parameters.Length == 1 && parameters[0] is IEnumerable values && !(values is string))
			{
				return values;
			}

			return parameters;
		}
	}
}
