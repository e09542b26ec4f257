/*
 * Lets scripts read and write a string field that holds several selections from a suggestion tree
 * in one stored string. Reads split the text on '|' and ',', trim each part, and drop empty parts
 * and repeats. Writes take a non-string enumerable and keep its string elements. Each element is
 * mapped to the path of the first tree node, in depth-first pre-order, whose database-language
 * value equals it. Unmatched and duplicate paths are dropped, and the rest are joined with ", ".
 * The selection helpers compare script values against the split strings, and the try variants
 * swallow field access exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	public class ScriptStringTreeSuggestCoreField : ScriptCoreFieldBase
	{
		public ScriptStringTreeSuggestCoreField(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreField coreField)
			: base(scriptExecutionOptionsProvider, coreField)
		{
			Values = new ScriptStringTreeSuggestedValues(coreField.Definition.SuggestedStringTree);
		}

		[ScriptObjectProperty("values")]
		public ScriptStringTreeSuggestedValues Values { get; }

		/// <summary>
		/// Present only means the raw string is non-empty, even if it holds nothing but separators.
		/// For example, ", " counts as present, yet Get still returns the default.
		/// </summary>
		public override bool ValuePresent => !string.IsNullOrEmpty(CoreField.GetValue<string>());

		[ScriptObjectMethod("get")]
		public object Get(object defaultValue = null)
		{
			CheckReadAccess();
			// An empty selection returns the validated default. For example, Get("x") with nothing
			// stored returns an empty array, because a string default is rejected.
			return GetValues(ValidateDefaultValue(defaultValue));
		}

		[ScriptObjectMethod("tryGet")]
		public object TryGet(object defaultValue = null)
		{
			try
			{
				return Get(defaultValue);
			}
			catch (ScriptDataObjectFieldAccessException _)
			{
				// On an access failure the validated default is returned, not the raw argument.
				return ValidateDefaultValue(defaultValue);
			}
		}

		[ScriptObjectMethod("set")]
		public void Set(object value)
		{
			CheckDefinitionWriteAccess();
			// A non-writable field ignores the value silently, once the definition write check has
			// passed.
			if (!IsFieldWritable())
			{
				return;
			}
			// A string is an IEnumerable of chars. Without this check it would pass the next test,
			// leave nothing after OfType<string>, and clear the field.
			if (value is string)
			{
				throw new ScriptInvalidFieldValueException();
			}
			var enumerable = value as IEnumerable;
			if (enumerable == null)
			{
				throw new ScriptInvalidFieldValueException();
			}
			// Elements that are not strings are dropped silently rather than rejected.
			SetValues(enumerable.OfType<string>());
		}

		[ScriptObjectMethod("trySet")]
		public void TrySet(object value)
		{
			try
			{
				Set(value);
			}
			catch (ScriptDataObjectFieldAccessException _)
			{
			}
		}

		[ScriptObjectMethod("getSingle")]
		public object GetSingle(object defaultValue = null)
		{
			CheckReadAccess();
			return GetSingleValue(ValidateDefaultValue(defaultValue));
		}

		/// <summary>
		/// Reads the stored values once and checks every argument against them. With no arguments
		/// it returns true.
		/// </summary>
		[ScriptObjectMethod("allSelected")]
		public bool AllSelected(params object[] values)
		{
			{ var selectedValues = GetValues(); return values.All(value => selectedValues.Contains(value)); }
		}

		[ScriptObjectMethod("noneSelected")]
		public bool NoneSelected(params object[] values)
		{
			return !AnySelected(values);
		}

		/// <summary>
		/// With no arguments it returns false, so NoneSelected then returns true.
		/// </summary>
		[ScriptObjectMethod("anySelected")]
		public bool AnySelected(params object[] values)
		{
			{ var selectedValues = GetValues(); return values.Any(value => selectedValues.Contains(value)); }
		}

		[ScriptObjectMethod("isNotSelected")]
		public bool IsNotSelected(object value)
		{
			return !IsSelected(value);
		}

		[ScriptObjectMethod("isSelected")]
		public bool IsSelected(object value)
		{
			// Contains compares with object equality, so only string arguments can match. For
			// example, the number 3 does not match a stored "3".
			return GetValues().Contains(value);
		}

		private object GetSingleValue(object defaultValue)
		{
			var values = GetValues();
			if (values == null || !values.Any())
			{
				return defaultValue;
			}
			// For example, a stored "a, b" splits into two values and throws, while "a, a"
			// collapses to one value through Distinct and returns "a".
			if (values.Length > 1)
			{
				throw new ScriptFieldNotSingleSelectException($"More than one value was selected on ${CoreField.FieldName}");
			}
			return values.Single();
		}

		private object ValidateDefaultValue(object defaultValue)
		{
			// For example, null, 5 and "x" all become an empty string array, while a list is
			// passed through unchanged.
			if (!(defaultValue is IEnumerable) || defaultValue is string)
			{
				return new string[0];
			}
			return defaultValue;
		}

		private object GetValues(object defaultValue)
		{
			var values = GetValues();
			if (!values.Any())
			{
				return defaultValue;
			}
			return values;
		}

		private string[] GetValues()
		{
			var value = CoreField.GetValue<string>();
			if (string.IsNullOrEmpty(value))
			{
				return new string[0];
			}
			// For example, "a|b, ,a" yields ["a", "b"]: it is split on either separator, trimmed,
			// and cleared of blanks and repeats, keeping first-seen order.
			return value.Split('|', ',')
				.Select(value_ => value_.Trim())
				.Where(value_ => !string.IsNullOrEmpty(value_))
				.Distinct()
				.ToArray();
		}

		private void SetValues(IEnumerable<string> values)
		{
			// Distinct collapses inputs that resolve to the same node path.
			var matchingPaths = GetMatchingPaths(values).Distinct();
			// Joined with ", ", which GetValues splits on ',' and trims, so reading back yields
			// the stored paths.
			CoreField.SetValue(string.Join(", ", matchingPaths));
		}

		private IEnumerable<string> GetMatchingPaths(IEnumerable<string> values)
		{
			foreach (var value in values)
			{
				var matchingPath = GetMatchingPath(value);
				if (matchingPath == null)
				{
					continue;
				}
				yield return matchingPath;
			}
		}

		private string GetMatchingPath(string value)
		{
			// Walks the whole tree for each value, so a write costs roughly values times nodes.
			// The first match in pre-order wins.
			foreach (var node in Values.Tree.GetDepthFirstPreOrderEnumerator())
			{
				if (node.DatabaseLanguageValueEquals(value))
				{
					return node.Path;
				}
			}
			return null;
		}

		public static bool CanHandleSuggestedTreeFieldDefinition(IFieldDefinition fieldDefinition)
		{
			// A null definition is reported as unsupported instead of throwing.
			if (fieldDefinition == null)
			{
				return false;
			}
			return fieldDefinition.IsStringTreeSuggestionField();
		}

		protected override bool IsSupportedField()
		{
			return CanHandleSuggestedTreeFieldDefinition(CoreField.Definition);
		}
	}
}
