/*
 * A script exception that carries a localized message next to the technical message passed to its
 * base; the two-argument constructor sets no inner exception.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting
{
    public class ScriptLocalizedException : ScriptException
    {
        public string LocalizedMessage { get; }

        public ScriptLocalizedException(string message, string localizedMessage) : this(message, localizedMessage, null)
        {
        }

        public ScriptLocalizedException(string message, string localizedMessage, Exception innerException) : base(message, innerException)
        {
            LocalizedMessage = localizedMessage;
        }
    }
}
