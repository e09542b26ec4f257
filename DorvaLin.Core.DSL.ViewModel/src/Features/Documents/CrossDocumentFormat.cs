/*
 * Pdf is the sole member and, as value 0, also the default.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.Documents
{
    public enum CrossDocumentFormat
    {
        Pdf
    }
}
