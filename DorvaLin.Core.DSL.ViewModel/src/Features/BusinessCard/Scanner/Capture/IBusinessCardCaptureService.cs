using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture
{
    /// <summary>
    /// Takes a camera photo of a business card.
    /// </summary>
    public interface IBusinessCardCaptureService
    {
        Task<bool> IsAvailableAsync();

        /// <summary>
        /// Writes the captured image to targetFile; the result tells whether a picture was taken.
        /// </summary>
        Task<BusinessCardCaptureResult> CaptureAsync(ICrossPlatformFile targetFile);
    }
}
