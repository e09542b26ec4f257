/*
 * Wraps a failure to parse the apps JSON, kept as the inner exception, under a fixed message.
 */
using System;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public class DslParseException : Exception
    {
        public DslParseException(Exception exception)
            : base("The apps json couldn't be parsed.", exception)
        { }
    }
}
