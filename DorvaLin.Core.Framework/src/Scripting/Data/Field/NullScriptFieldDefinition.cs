using DorvaLin.Core.Framework.Scripting.Interop;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents the null script field definition.
	/// </summary>
	public class NullScriptFieldDefinition : ScriptObjectBase, IScriptFieldDefinition
	{
		/// <summary>
		/// Prevents a default instance of the <see cref="NullScriptFieldDefinition"/> class from being created.
		/// </summary>
		private NullScriptFieldDefinition()
		{
		}

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>
		/// The singleton instance.
		/// </value>
		public static NullScriptFieldDefinition Instance { get; } = new NullScriptFieldDefinition();

		/// <inheritdoc />
		public FieldName FieldName => null;

		/// <inheritdoc />
		[ScriptObjectProperty("readable")]
		public bool Readable => false;

		/// <inheritdoc />
		[ScriptObjectProperty("updateable")]
		public bool Updateable => false;

		/// <inheritdoc />
		[ScriptObjectProperty("mandatory")]
		public bool Mandatory => false;

		/// <inheritdoc />
		[ScriptObjectProperty("recommended")]
		public bool Recommended => false;

		/// <inheritdoc />
		[ScriptObjectProperty("hidden")]
		public bool Hidden => false;

		/// <inheritdoc />
		[ScriptObjectProperty("custom")]
		public bool Custom => false;
	}
}
