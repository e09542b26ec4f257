using System;

namespace DorvaLin.Core.Framework.Data.Handler.Tagging
{
    /// <summary>
    /// Represents an exception that's thrown when a core entity is not editable (e.g. for certain tags)
    /// </summary>
    public class CoreTagEditingUnavailableException : Exception
    {
        /// <summary>
        /// InnerException stays null here.
        /// </summary>
        public CoreTagEditingUnavailableException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing error as InnerException so its stack trace is not lost.
        /// </summary>
        public CoreTagEditingUnavailableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
