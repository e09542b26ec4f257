/*
 * Declares creation of a signature pad control.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad
{
    public interface ICrossSignaturePadControlFactory
    {
        ICrossSignaturePadControl CreateSignatureControl();
    }
}
