/*
 * Custom exception type that adds no members of its own; every constructor forwards its arguments
 * unchanged to Exception.
 */
using System;

namespace DorvaLin.Core.Watch.Connectivity
{
    public class WatchConnectionException : Exception
    {
        public WatchConnectionException() { }

        public WatchConnectionException(string message) : base(message) { }

        /// <summary>
        /// Keeps the underlying failure available as InnerException.
        /// </summary>
        public WatchConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
