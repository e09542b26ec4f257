/*
 * Exposes a selection-list field to scripts. Reads map the field's selected display ids onto the
 * field definition's possible values, and the predicates test membership by display id, ignoring
 * case. Writes resolve strings or possible-value wrappers into definition entries before storing
 * them. The wrapper list is built once per instance and reused by every lookup. Variadic methods
 * accept either several arguments or one non-string collection, which ExtractValues unpacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	public class ScriptSelectionValueListCoreField : ScriptCoreFieldBase
	{
		/// <summary>
		/// Filled on first use by GetPossibleValues(); entries whose DisplayId is null or empty are
		/// left out, so lookups by id never find them.
		/// </summary>
		private ScriptPossibleValues _values;

		public ScriptSelectionValueListCoreField(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreField coreField)
			: base(scriptExecutionOptionsProvider, coreField)
		{
		}

		[ScriptObjectProperty("values", Cached = true)]
		public ScriptPossibleValues Values
		{
			get { return GetPossibleValues(); }
		}

		public override bool ValuePresent
		{
			get { return GetSuggestedValueAccessor().HasValue; }
		}

		[ScriptObjectMethod("get")]
		public object Get(params object[] defaultValues)
		{
			CheckReadAccess();

			ScriptPossibleValue[] values = GetValues();

			// Null means the field has no value at all, so only then are the defaults resolved; a
			// present value whose ids match nothing yields an empty array instead.
			if (values == null)
			{
				return GetPossibleValues(ExtractValues(defaultValues)).ToArray();
			}
			else
			{
				return values;
			}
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
				// On an access failure the defaults come back unpacked but not resolved into
				// possible values, unlike the path through Get.
				return ExtractValues(defaultValues);
			}
		}

		[ScriptObjectMethod("getSingle")]
		public object GetSingle(object defaultValue = null)
		{
			CheckReadAccess();
			return GetSingleValue(defaultValue);
		}

		private ScriptPossibleValues GetPossibleValues()
		{
			if (_values == null)
			{
				ScriptPossibleValue[] possibleValues = CoreField.Definition.PossibleValues.Where(
					possibleValue => !string.IsNullOrEmpty(possibleValue.DisplayId)).Select(
						possibleValue => new ScriptPossibleValue(possibleValue)).ToArray();

				_values = new ScriptPossibleValues(possibleValues);
			}

			return _values;
		}

		[ScriptObjectMethod("allSelected")]
		public bool AllSelected(params object[] values)
		{
			ISuggestedValue suggestedValueAccessor = GetSuggestedValueAccessor();

			// All is true for an empty argument list, while AnySelected is false for one, so
			// noneSelected() with no arguments is true.
			return values.All(value => ContainsValue(suggestedValueAccessor, value));
		}

		[ScriptObjectMethod("noneSelected")]
		public bool NoneSelected(params object[] values)
		{
			return !AnySelected(values);
		}

		[ScriptObjectMethod("anySelected")]
		public bool AnySelected(params object[] values)
		{
			ISuggestedValue suggestedValueAccessor = GetSuggestedValueAccessor();

			return values.Any(value => ContainsValue(suggestedValueAccessor, value));
		}

		[ScriptObjectMethod("isNotSelected")]
		public bool IsNotSelected(object value)
		{
			return !IsSelected(value);
		}

		[ScriptObjectMethod("isSelected")]
		public bool IsSelected(object value)
		{
			ISuggestedValue suggestedValueAccessor = GetSuggestedValueAccessor();

			return ContainsValue(suggestedValueAccessor, value);
		}

		private bool ContainsValue(ISuggestedValue suggestedValueAccessor, object value)
		{
			// Arguments that are neither strings nor possible-value wrappers give a null id and
			// count as not selected.
			string displayId = GetDisplayId(value);

			if (displayId == null)
			{
				return false;
			}

			return suggestedValueAccessor.Values.Any(suggestedValue => DisplayIdMatches(displayId, suggestedValue.DisplayId));
		}

		private string GetDisplayId(object value)
		{
			switch (value)
			{
				case string stringValue: return stringValue;
				case ScriptPossibleValue possibleValue: return possibleValue.PossibleValue.DisplayId;
				default: return null;
			}
		}

		private bool DisplayIdMatches(string left, string right)
		{
			return String.Equals(left, right, StringComparison.OrdinalIgnoreCase);
		}

		private object GetSingleValue(object defaultValue)
		{
			ScriptPossibleValue[] selectedValues = GetValues();

			// An unset or empty selection falls back to the default, which resolves to null when
			// it is an unknown string or another type.
			if (selectedValues == null || !selectedValues.Any())
			{
				return GetPossibleValue(defaultValue);
			}

			if (selectedValues.Length > 1)
			{
				throw new ScriptFieldNotSingleSelectException($"More than one value was selected on ${CoreField.FieldName}");
			}

			return selectedValues.Single();
		}

		private ScriptPossibleValue[] GetValues()
		{
			ISuggestedValue suggestedValueAccessor = GetSuggestedValueAccessor();

			if (!suggestedValueAccessor.HasValue)
			{
				return null;
			}

			// Selected ids with no matching possible value are dropped, so the result can be
			// shorter than the stored selection.
			return suggestedValueAccessor.Values.Select(
				value => Values.FindPossibleValue(value.DisplayId)).Where(
					possibleValue => possibleValue != null).ToArray();
		}

		private ISuggestedValue GetSuggestedValueAccessor()
		{
			return CoreField.GetValue<ISuggestedValue>();
		}

		[ScriptObjectMethod("set")]
		public void Set(params object[] values)
		{
			CheckDefinitionWriteAccess();

			// A field that passes the definition check but is not writable is left unchanged
			// without an error.
			if (IsFieldWritable())
			{
				SetValues(ExtractValues(values));
			}
		}

		[ScriptObjectMethod("trySet")]
		public void TrySet(params object[] values)
		{
			try
			{
				// Only access failures are swallowed; an invalid multi-value write from SetValues
				// still propagates.
				Set(ExtractValues(values));
			}
			catch(ScriptDataObjectFieldAccessException) { }
		}

		private void SetValues(IEnumerable scriptValues)
		{
			ISuggestedValue suggestedValueAccessor = GetSuggestedValueAccessor(); 
			// Unresolvable inputs are skipped, and duplicates collapse before the multi-value
			// check, so passing the same entry twice does not count as several values.
			IPossibleValue[] possibleValues = GetPossibleValues(scriptValues).Select(value => value.PossibleValue).Distinct().ToArray();

			if (possibleValues.Length > 1 && !suggestedValueAccessor.CanSetMultiple)
			{
				throw new ScriptInvalidFieldValueException();
			}

			suggestedValueAccessor.Set(possibleValues);
		}

		private IEnumerable<ScriptPossibleValue> GetPossibleValues(IEnumerable scriptValues)
		{
			foreach (object scriptValue in scriptValues)
			{
				ScriptPossibleValue possibleValue = GetPossibleValue(scriptValue);

				if (possibleValue != null)
				{
					yield return possibleValue;
				}
			}
		}

		private ScriptPossibleValue GetPossibleValue(object scriptValue)
		{
			switch (scriptValue)
			{
				// A wrapper without an underlying possible value matches neither case and resolves
				// to null.
				case ScriptPossibleValue scriptPossibleValue when scriptPossibleValue.PossibleValue != null:
					return scriptPossibleValue;
				case string value:
					return Values.FindPossibleValue(value);
				default:
					return null;
			}
		}

		public static bool CanHandleSuggestedFieldDefinition(IFieldDefinition fieldDefinition)
		{
			if (fieldDefinition == null)
			{
				return false;
			}

			return fieldDefinition.IsSelectionValueListField();
		}

		protected override bool IsSupportedField()
		{
			return CanHandleSuggestedFieldDefinition(CoreField.Definition);
		}

		private IEnumerable ExtractValues(object[] parameters)
		{
			// For example, set(["a","b"]) unpacks the single list, set("a") keeps the string as
			// one element, and set("a","b") returns the arguments as they are.
			if (parameters.Length == 1)
			{
				IEnumerable values = parameters[0] as IEnumerable;

				// Strings are enumerable as characters, so they are excluded here to keep a single
				// string as one value.
				if (values != null && !(values is string))
				{
					return values;
				}
			}

			return parameters;
		}
	}
}
