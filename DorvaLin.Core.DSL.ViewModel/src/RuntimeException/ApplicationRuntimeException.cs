/*
 * Exception type pairing a message with a wrapped inner exception.
 */
namespace DorvaLin.Core.DSL.ViewModel.RuntimeException
{
    using System;

    public class ApplicationRuntimeException : Exception
    {
        /// <summary>
        /// Both arguments pass unchanged to the base Exception constructor.
        /// </summary>
        public ApplicationRuntimeException(string message, Exception exception) : base(message,exception)
        {
        }
    }
}
