/*
 * Script exception whose message reports the expected parameter and what a script-to-native call
 * actually passed, as UserScriptObject.isMember does.
 */
namespace DorvaLin.Core.Framework.Scripting.Interop
{
	public class ScriptInvalidParameterException : ScriptException
	{
		public ScriptInvalidParameterException(string expected, string invoked)
			: base($"Invalid parameter during a script to native method call: Expected ({expected}), invoked with ({invoked}).")
		{
		}
	}
}
