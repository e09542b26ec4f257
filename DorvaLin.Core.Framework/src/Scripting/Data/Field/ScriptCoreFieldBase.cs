using LorleRix.DomainEntity;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents the base class for a core field.
	/// </summary>
	public abstract class ScriptCoreFieldBase : ScriptObjectBase
	{
		/// <summary>
		/// The core field.
		/// </summary>
		protected readonly ICoreField CoreField;

		/// <summary>
		/// The script execution options provider.
		/// </summary>
		private readonly IScriptExecutionOptionsProvider _scriptExecutionOptionsProvider;

		/// <summary>
		/// Gets a value indicating whether a value is present.
		/// </summary>
		/// <value>
		///   <c>true</c> if a value is present; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("valuePresent")]
		public abstract bool ValuePresent { get; }

		/// <summary>
		/// Determines whether the field is a supported field.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the field is a supported field, otherwise <c>false</c>.
		/// </returns>
		protected abstract bool IsSupportedField();

		/// <summary>
		/// Gets a value indicating whether the field is present.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is present; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("present")]
		public bool Present => CoreField.Definition != null && IsSupportedField();

		/// <summary>
		/// Gets a value indicating whether no value is present.
		/// </summary>
		/// <value>
		///   <c>true</c> if no value is present; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("valueAbsent")]
		public bool ValueAbsent => !ValuePresent;

		/// <summary>
		/// Gets a value indicating whether the field is readable.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is readable; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("readable")]
		public bool Readable => CoreField.Definition.Right >= FieldRight.Read;

		/// <summary>
		/// Gets a value indicating whether the field is updateable.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is updateable; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("updateable")]
		public bool Updateable => CoreField.Definition.Updateable;

		/// <summary>
		/// Gets a value indicating whether the field is mandatory.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is mandatory; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("mandatory")]
		public bool Mandatory => CoreField.Definition.Mandatory;

		/// <summary>
		/// Gets a value indicating whether the field is recommended.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is recommended; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("recommended")]
		public bool Recommended => CoreField.Definition.Recommended;

		/// <summary>
		/// Gets a value indicating whether the field is hidden.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is hidden; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("hidden")]
		public bool Hidden => CoreField.Definition.Hidden;

		/// <summary>
		/// Gets a value indicating whether the field is custom.
		/// </summary>
		/// <value>
		///   <c>true</c> if the field is custom; otherwise, <c>false</c>.
		/// </value>
		[ScriptObjectProperty("custom")]
		public bool Custom => CoreField.Definition.Custom;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptCoreFieldBase" /> class.
		/// </summary>
		/// <param name="scriptExecutionOptionsProvider">The script execution options provider.</param>
		/// <param name="coreField">The core field.</param>
		protected ScriptCoreFieldBase(
			IScriptExecutionOptionsProvider scriptExecutionOptionsProvider,
			ICoreField coreField)
		{
			// The definition of the core field may be null; Present guards that, but the other
			// rights properties dereference it directly.
			CoreField = coreField;
			_scriptExecutionOptionsProvider = scriptExecutionOptionsProvider;
		}

		/// <summary>
		/// Creates the specified core field.
		/// </summary>
		/// <param name="scriptExecutionOptionsProvider">The script execution options provider.</param>
		/// <param name="coreField">The core field.</param>
		/// <returns>The core field.</returns>
		internal static ScriptCoreFieldBase Create(
			IScriptExecutionOptionsProvider scriptExecutionOptionsProvider,
			ICoreField coreField)
		{
			// Order is significant: the specific suggest types are tried first, then generic
			// possible values, then status type fields, and the basic field last.
			if (ScriptSelectionValueListCoreField.CanHandleSuggestedFieldDefinition(coreField.Definition))
				return new ScriptSelectionValueListCoreField(scriptExecutionOptionsProvider, coreField);

			if (ScriptStringListSuggestCoreField.CanHandleSuggestedFieldDefinition(coreField.Definition))
				return new ScriptStringListSuggestCoreField(scriptExecutionOptionsProvider, coreField);

			if (ScriptStringTreeSuggestCoreField.CanHandleSuggestedTreeFieldDefinition(coreField.Definition))
				return new ScriptStringTreeSuggestCoreField(scriptExecutionOptionsProvider, coreField);

			// Fields with an empty possible value list are not treated as suggest fields.
			if (coreField.Definition?.PossibleValues?.Any() == true)
				return new ScriptSuggestCoreField(scriptExecutionOptionsProvider, coreField);

			// Only reached when the field has no possible values.
			if (coreField.Definition?.TypeFieldDefinition != null)
				return new ScriptStatusSuggestCoreField(scriptExecutionOptionsProvider, coreField);

			return new ScriptBasicCoreField(scriptExecutionOptionsProvider, coreField);
		}

		/// <summary>
		/// Checks the read access.
		/// </summary>
		protected void CheckReadAccess()
		{
			// Present is checked first so Readable never reads a null definition.
			if (!Present || !Readable)
				throw new ScriptDataObjectFieldAccessException();
		}

		/// <summary>
		/// Checks the definition write access.
		/// </summary>
		protected void CheckDefinitionWriteAccess()
		{
			// Write access implies read access, so an unreadable field can never be set.
			CheckReadAccess();
			if (!Updateable)
				throw new ScriptDataObjectFieldAccessException();

			// Checked last, so an invalid or non-updateable field reports the general access error
			// rather than the disabled-write error.
			if (!_scriptExecutionOptionsProvider.Options.CoreDataObjectsWritable)
				throw new ScriptDataObjectFieldWriteAccessDisabledException();
		}

		/// <summary>
		/// Determines whether the field is writable.
		/// </summary>
		/// <returns>
		///   <c>true</c> if the field is writable, otherwise <c>false</c>.
		/// </returns>
		protected bool IsFieldWritable()
		{
			// Strictly greater than ReadOnly, whereas Readable uses greater or equal; ReadOnly
			// itself therefore allows reading but not writing.
			return CoreField.Right > FieldRight.Read;
		}
	}
}
