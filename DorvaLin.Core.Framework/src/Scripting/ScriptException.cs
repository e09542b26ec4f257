/*
 * Exception type whose constructors take a message, an inner exception, or both, and pass them to
 * the base Exception.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting
{
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message)
        {
        }

        /// <summary>
        /// Copies the inner exception's message; a null inner exception yields a null message, so
        /// Exception falls back to its default text.
        /// </summary>
        public ScriptException(Exception innerException) : base(innerException != null ? innerException.Message : null, innerException)
        {
        }

        public ScriptException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
