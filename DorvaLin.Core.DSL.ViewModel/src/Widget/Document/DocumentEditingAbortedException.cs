/*
 * Defines an exception type with no members of its own; each constructor passes its arguments
 * unchanged to System.Exception.
 */
using System;
using System.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public class DocumentEditingAbortedException : Exception
    {
        public DocumentEditingAbortedException() : base()
        {
        }

        public DocumentEditingAbortedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so catchers can reach the underlying
        /// failure.
        /// </summary>
        public DocumentEditingAbortedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
