/*
 * Carries whether a business card capture succeeded, as a single flag set once in the constructor.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture
{
    public class BusinessCardCaptureResult
    {
        public bool Success { get; }

        public BusinessCardCaptureResult(bool success)
        {
            Success = success;
        }
    }
}
