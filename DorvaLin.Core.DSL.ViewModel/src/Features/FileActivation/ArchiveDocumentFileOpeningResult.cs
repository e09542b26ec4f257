/*
 * Value-type result holding one settable Handled flag, false by default.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public struct ArchiveDocumentFileOpeningResult
    {
        public bool Handled { get; set; }
    }
}
