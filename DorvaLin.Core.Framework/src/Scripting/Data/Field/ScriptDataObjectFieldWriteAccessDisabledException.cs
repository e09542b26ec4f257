namespace DorvaLin.Core.Framework.Scripting.Data.Field
{
	/// <summary>
	/// Represents a script data object field write access disabled exception.
	/// </summary>
	/// <seealso cref="ScriptException" />
	public class ScriptDataObjectFieldWriteAccessDisabledException : ScriptException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptDataObjectFieldWriteAccessDisabledException"/> class.
		/// </summary>
		public ScriptDataObjectFieldWriteAccessDisabledException()
			: base("Write access to this field is disabled in this context.")
		{
		}
	}
}
