namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a script data object field access exception.
	/// </summary>
	/// <seealso cref="ScriptException" />
	public class ScriptDataObjectFieldAccessException : ScriptException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptDataObjectFieldAccessException"/> class.
		/// </summary>
		public ScriptDataObjectFieldAccessException()
			: base("The specified data object field is invalid or not accessible.")
		{
		}
	}
}
