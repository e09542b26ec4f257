/*
 * Declares an exception type whose three constructors add no state and only forward an optional
 * message and inner exception to System.Exception.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
    public class AppConstructCreationException : System.Exception
    {
        public AppConstructCreationException()
        {

        }

        public AppConstructCreationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the wrapped failure reachable through InnerException.
        /// </summary>
        public AppConstructCreationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
