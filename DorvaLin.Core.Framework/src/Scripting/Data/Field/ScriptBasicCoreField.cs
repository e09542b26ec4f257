using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Data.Values;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a basic data field, <see cref="ICoreField" />
	/// </summary>
	/// <seealso cref="ScriptCoreFieldBase" />
	public class ScriptBasicCoreField : ScriptCoreFieldBase
	{
		/// <summary>
		/// The unsupported field types
		/// </summary>
		private static readonly HashSet<FieldType> UnsupportedFieldTypes = new HashSet<FieldType>
		{
			FieldType.Boolean
		};

		/// <summary>
		/// The unsupported field type names
		/// </summary>
		private static readonly HashSet<string> UnsupportedFieldTypeNames = new HashSet<string>
		{
			"SELECTIONVALUELIST",
			"STRINGLISTSUGGEST",
			"STRINGTREESUGGEST"
		};

		/// <summary>
		/// The field value getter
		/// </summary>
		private readonly ScriptCoreFieldValueGetter _valueGetter;

		/// <summary>
		/// The field value setter
		/// </summary>
		private readonly ScriptCoreFieldValueSetter _valueSetter;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptBasicCoreField"/> class.
		/// </summary>
		/// <param name="scriptExecutionOptionsProvider">The script execution options provider.</param>
		/// <param name="coreField">The core field.</param>
		public ScriptBasicCoreField(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreField coreField) : base(scriptExecutionOptionsProvider, coreField)
		{
			_valueGetter = new ScriptCoreFieldValueGetter(coreField);
			_valueSetter = new ScriptCoreFieldValueSetter(coreField);
		}

		/// <inheritdoc />
		public override bool ValuePresent
		{
			get
			{
				object value = TryGet();
				// A missing definition yields null here and falls to the default branch.
				switch (CoreField.Definition?.FieldType)
				{
					case FieldType.Boolean:
						// Checkbox and radio values count as present only as a non-empty string,
						// so an empty string means no value.
						var stringValue = value as string;
						// The null check is redundant with IsNullOrEmpty but harmless.
						return stringValue != null && !string.IsNullOrEmpty(stringValue);

					default:
						return value != null;
				}
			}
		}

		/// <summary>
		/// Gets the field value.
		/// </summary>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>The field value.</returns>
		/// <exception cref="ScriptDataObjectFieldAccessException"></exception>
		[ScriptObjectMethod("get")]
		public object Get(object defaultValue = null)
		{
			// Throws when the field is absent, unsupported or unreadable; TryGet relies on this
			// exception type.
			CheckReadAccess();

			object result = _valueGetter.GetObjectValue();
			// A stored null is replaced by the default, so a script cannot tell a null value from
			// a supplied default.
			return result ?? defaultValue;
		}

		/// <summary>
		/// Tries the get the field value.
		/// </summary>
		/// <param name="defaultValue">The default value.</param>
		/// <returns>The field value if successful, otherwise the default value.</returns>
		[ScriptObjectMethod("tryGet")]
		public object TryGet(object defaultValue = null)
		{
			try
			{
				return Get(defaultValue);
			}
			catch (ScriptDataObjectFieldAccessException)
			{
				// Only access failures are swallowed; other exceptions from the getter still
				// propagate.
				return defaultValue;
			}
		}

		/// <summary>
		/// Sets the field value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <exception cref="ScriptDataObjectFieldAccessException"></exception>
		[ScriptObjectMethod("set")]
		public void Set(object value)
		{
			// Definition checks throw, while the current right check below silently ignores the
			// write.
			CheckDefinitionWriteAccess();
			// A field whose definition is updateable may still be read-only for this record; then
			// the value is left unchanged without error.
			if (!IsFieldWritable())
				return;

			_valueSetter.SetObjectValue(value);
		}

		/// <summary>
		/// Tries to set the field value.
		/// </summary>
		/// <param name="value">The value.</param>
		[ScriptObjectMethod("trySet")]
		public void TrySet(object value)
		{
			try
			{
				Set(value);
			}
			catch (ScriptDataObjectFieldAccessException)
			{
			}
		}

		/// <inheritdoc />
		protected override bool IsSupportedField()
		{
			// Requires a non-null definition; callers reach this only through Present, which
			// checks that first.
			return !UnsupportedFieldTypes.Contains(CoreField.Definition.FieldType) && !UnsupportedFieldTypeNames.Contains(CoreField.Definition.FieldTypeName);
		}
	}
}
