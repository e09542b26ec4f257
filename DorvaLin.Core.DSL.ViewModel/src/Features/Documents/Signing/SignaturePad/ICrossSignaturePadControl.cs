/*
 * Declares a cross-platform control that yields a CrossSignature asynchronously.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad
{
    public interface ICrossSignaturePadControl : ICrossControl
    {
        Task<CrossSignature> GetSignatureAsync();
    }
}
