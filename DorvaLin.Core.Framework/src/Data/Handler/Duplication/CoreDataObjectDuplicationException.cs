/*
 * An exception type that carries a message and, optionally, the exception that caused it, both
 * passed straight to Exception.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Handler.Duplication
{
    public class CoreDataObjectDuplicationException : Exception
    {
        public CoreDataObjectDuplicationException(String message) : base(message)
        {
        } //end constructor

        /// <summary>
        /// Keeps the causing exception as InnerException so its details stay available when
        /// wrapped.
        /// </summary>
        public CoreDataObjectDuplicationException(String message, Exception innerException) : base(message, innerException)
        {
        } //end constructor
    } //end class
} //end namespace
