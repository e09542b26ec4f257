/*
 * A script exception for source that cannot be parsed, with a fixed message and the parser's error
 * as its inner exception.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting
{
    public class ScriptParsingException : ScriptException
    {
        public ScriptParsingException(Exception innerException) : base("Cannot parse script source.", innerException)
        {
        }
    }
}
