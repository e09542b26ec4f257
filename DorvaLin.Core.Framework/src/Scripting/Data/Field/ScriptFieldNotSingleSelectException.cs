namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a script field not selectable exception.
	/// </summary>
	/// <seealso cref="ScriptException" />
	public class ScriptFieldNotSingleSelectException : ScriptException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptFieldNotSingleSelectException"/> class
		/// </summary>
		/// <param name="message">The message.</param>
		public ScriptFieldNotSingleSelectException(string message) : base(message)
		{
		}
	}
}
