/*
 * Declares creation of an annotator for a given document.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator
{
    public interface ICrossDocumentAnnotatorFactory
    {
        ICrossDocumentAnnotator Create(ICrossDocument document);
    }
}
