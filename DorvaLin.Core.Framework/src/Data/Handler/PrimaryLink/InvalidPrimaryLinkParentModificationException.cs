/*
 * Defines an exception type that adds no data or behaviour beyond System.Exception, so callers can
 * catch this failure by its type alone.
 */
namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
    using System;

    public class InvalidPrimaryLinkParentModificationException : Exception
    {
        public InvalidPrimaryLinkParentModificationException()
        {
        }

        public InvalidPrimaryLinkParentModificationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so handlers can still see the first
        /// failure and its stack trace.
        /// </summary>
        public InvalidPrimaryLinkParentModificationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
