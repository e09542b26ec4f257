/*
 * Exception for failed session setup that carries a user-facing message and flags for retry,
 * reporting and logout.
 */
using System;

namespace DorvaLin.CrossApp.Core.Session
{
    public class AppSessionInitializationException : Exception
    {
        /// <summary>
        /// Retry defaults to allowed; reporting and logout default to false until a thrower sets
        /// them.
        /// </summary>
        public bool AllowRetry { get; set; } = true;
        public string DisplayMessage { get; set; }
        public bool AllowReport { get; set; }
        public bool LogoutRequested { get; set; }

        public AppSessionInitializationException(string message)
            : base(message)
        {
        }

        public AppSessionInitializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
