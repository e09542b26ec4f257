/*
 * An Exception subtype adding no members; its constructors only forward a message and optional
 * cause to the base.
 */
using System;

namespace DorvaLin.Core.Framework.Initialization
{
    public class FrameworkInitializationException : Exception
    {
        public FrameworkInitializationException(string message) : base(message) { }

        /// <summary>
        /// Keeps the wrapped failure as InnerException, so its own message and stack trace stay
        /// available.
        /// </summary>
        public FrameworkInitializationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
