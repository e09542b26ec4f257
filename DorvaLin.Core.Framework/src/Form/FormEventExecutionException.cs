using System;

namespace DorvaLin.Core.Framework.Form
{
    /// <summary>
    /// An exception class to throw during execution of form events
    /// </summary>
    public class FormEventExecutionException : Exception
    {
        /// <summary>
        /// Message of the exception presented to the user
        /// </summary>
        public string DisplayMessage { get; }

        /// <summary>
        /// Ctor.
        /// </summary> 
        public FormEventExecutionException(string message, string displayMessage, Exception innerException) : base(message, innerException)
        {
            // Only this constructor sets DisplayMessage. Exceptions built with either of the other
            // two constructors have a null DisplayMessage, even when an inner exception is passed.
            DisplayMessage = displayMessage;
        }

        /// <summary>
        /// Ctor.
        /// </summary> 
        public FormEventExecutionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Ctor.
        /// </summary> 
        public FormEventExecutionException(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
