/*
 * A plain exception type whose three constructors pass nothing, a message, or a message and cause
 * directly to the base Exception.
 */
using System;

namespace DorvaLin.Core.Framework.WebApp.Rest
{
    public class WebAppRestDisabledException : Exception
    {
        public WebAppRestDisabledException() : base()
        {
        }

        public WebAppRestDisabledException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so handlers can still reach the original
        /// error.
        /// </summary>
        public WebAppRestDisabledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
