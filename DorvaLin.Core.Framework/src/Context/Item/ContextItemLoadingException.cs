/*
 * Exception for failures while loading a context item; each constructor passes its message and
 * inner exception on to the base Exception.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    using System;

    public class ContextItemLoadingException : Exception
    {
        public ContextItemLoadingException() { }

        public ContextItemLoadingException(string message)
            : base(message) { }

        public ContextItemLoadingException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
