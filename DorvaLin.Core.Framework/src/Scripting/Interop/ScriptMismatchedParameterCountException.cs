namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Raised when script code calls a native method with the wrong number of arguments.
    /// </summary>
    public class ScriptMismatchedParameterCountException : ScriptException
    {
        public ScriptMismatchedParameterCountException(int expected, int invoked)
            : base($"Mismatched parameter count during a script to native method call: Expected ({expected}), invoked with ({invoked}).")
        {
        }
    }
}
