/*
 * Declares recognition of business-card fields from one image or a front and back image pair, plus
 * an availability flag.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize
{
    public interface IBusinessCardRecognitionService
    {
        bool IsAvailable { get; }

        Task<RecognizedBusinessCardFields> RecognizeAsync(ICrossPlatformFile imageFile);

        Task<RecognizedBusinessCardFields> RecognizeAsync(ICrossPlatformFile frontImageFile, ICrossPlatformFile backImageFile);
    }
}
