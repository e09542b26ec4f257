using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a script field definition.
	/// </summary>
	public class ScriptFieldDefinition : ScriptObjectBase, IScriptFieldDefinition
	{
		/// <summary>
		/// The field definition.
		/// </summary>
		private readonly IFieldDefinition _fieldDefinition;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptFieldDefinition"/> class.
		/// </summary>
		/// <param name="fieldDefinition">The field definition.</param>
		public ScriptFieldDefinition(IFieldDefinition fieldDefinition)
		{
			// The definition is not null-checked; every property below dereferences it.
			_fieldDefinition = fieldDefinition;
		}

		/// <inheritdoc />
		public FieldName FieldName => _fieldDefinition.FieldName;

		/// <inheritdoc />
		[ScriptObjectProperty("readable")]
		public bool Readable => _fieldDefinition.Right >= FieldRight.Read;

		/// <inheritdoc />
		[ScriptObjectProperty("updateable")]
		public bool Updateable => _fieldDefinition.Updateable;

		/// <inheritdoc />
		[ScriptObjectProperty("mandatory")]
		public bool Mandatory => _fieldDefinition.Mandatory;

		/// <inheritdoc />
		[ScriptObjectProperty("recommended")]
		public bool Recommended => _fieldDefinition.Recommended;

		/// <inheritdoc />
		[ScriptObjectProperty("hidden")]
		public bool Hidden => _fieldDefinition.Hidden;

		/// <inheritdoc />
		[ScriptObjectProperty("custom")]
		public bool Custom => _fieldDefinition.Custom;
	}
}
