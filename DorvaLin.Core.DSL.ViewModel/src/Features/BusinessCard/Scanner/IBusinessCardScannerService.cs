/*
 * Declares business-card scanning from a new capture or existing images, front only or front and
 * back, each yielding a BusinessCardDataObject.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner
{
    public interface IBusinessCardScannerService
    {
        bool IsAvailable { get; }

        Task<bool> CanCaptureAsync();

        Task<BusinessCardDataObject> ScanFromNewCaptureAsync();

        Task<BusinessCardDataObject> ScanFromExistingAsync(ICrossPlatformFile image, bool allowArchivingImage);

        Task<BusinessCardDataObject> ScanFromExistingAsync(
            ICrossPlatformFile frontImage,
            ICrossPlatformFile backImage,
            bool allowArchivingImage);

        /// <summary>
        /// The back image comes from an async function instead of a ready file, so it is produced
        /// only when that function is invoked.
        /// </summary>
        Task<BusinessCardDataObject> ScanFromExistingAsync(
            ICrossPlatformFile frontImage,
            Func<Task<ICrossPlatformFile>> backImageScanFunc,
            bool allowArchivingImage);
    }
}
