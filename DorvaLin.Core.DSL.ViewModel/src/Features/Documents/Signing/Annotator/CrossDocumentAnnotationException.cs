using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator
{
    /// <summary>
    /// A document could not be annotated: unsupported format, invalid page or signature, or a
    /// failure while drawing into the page.
    /// </summary>
    public class CrossDocumentAnnotationException : Exception
    {
        public CrossDocumentAnnotationException(string message)
            : base(message)
        {
        }

        public CrossDocumentAnnotationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
