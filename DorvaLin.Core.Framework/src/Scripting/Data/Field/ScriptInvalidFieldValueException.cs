namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a script invalid field value exception.
	/// </summary>
	/// <seealso cref="ScriptException" />
	public class ScriptInvalidFieldValueException : ScriptException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptInvalidFieldValueException"/> class
		/// </summary>
		public ScriptInvalidFieldValueException() : base("The specified field value is not valid for this field.")
		{
		}
	}
}
