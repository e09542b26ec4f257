/*
 * Carries the outcome of the business card preview back to its caller: the chosen action, any
 * recognized fields and whether the scanned image is kept.
 */
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview
{
    public class BusinessCardPreviewResult
    {
        public BusinessCardPreviewResultAction Action { get; }
        public RecognizedBusinessCardFields Fields { get; }
        public bool SaveImage { get; }

        /// <summary>
        /// Fields defaults to null and SaveImage to false, so an action alone can be reported.
        /// </summary>
        public BusinessCardPreviewResult(BusinessCardPreviewResultAction action, RecognizedBusinessCardFields fields = null, bool saveImage = false)
        {
            Action = action;
            Fields = fields;
            SaveImage = saveImage;
        }
    }
}
