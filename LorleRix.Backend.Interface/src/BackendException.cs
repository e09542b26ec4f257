/*
 * Base exception for backend errors that carries an optional display message, kept apart from the
 * exception's own message.
 */
using System;


namespace LorleRix.Backend.Interface
{
    public class BackendException : Exception
    {
        /// <summary>
        /// No constructor sets this, so it stays null until assigned.
        /// </summary>
        public string ErrorMessageToDisplay
        {
            get;
            set;
        }

        public BackendException()
        {
        }

        public BackendException(string message)
            : base(message)
        {
        }

        public BackendException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
