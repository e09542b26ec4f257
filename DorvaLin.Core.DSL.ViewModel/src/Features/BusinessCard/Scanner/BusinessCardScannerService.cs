/*
 * Scans business cards from a live capture or from existing images, runs text recognition, shows a
 * modal preview, and maps the accepted values onto address fields. Each entry point checks for a
 * network connection and builds a private session object. The session holds the front image, an
 * optional back image or a delegate that obtains one later, and the latest recognized fields.
 * ProcessAsync shows the preview and recurses each time the user asks to scan the back side,
 * re-recognizing both sides. Cancelled or failed capture, recognition or preview ends with null;
 * failures show a dialog first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize;
using DorvaLin.Core.DSL.ViewModel.Service.ImageScaling;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;
using GUID = LorleRix.DomainEntity.GUID;
using ModelStrings = DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner
{
    public class BusinessCardScannerService : DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.IBusinessCardScannerService
    {
        private static readonly ILogger Logger = LogManager.Get<BusinessCardScannerService>();

        /// <summary>
        /// Translates recognizer field ids into address field names, picking fixed slots for
        /// indexed fields, so "mobile" lands in Phone slot 2, "phone" in slot 4 and "email1" in
        /// Email slot 3. Lookup uses the default case-sensitive comparer, and ids missing from this
        /// table are dropped during mapping.
        /// </summary>
        private static readonly Dictionary<string, FieldName> FieldIdNameMapping =
            new Dictionary<string, FieldName>
            {
                { "title", FieldNames.Address.Title },
                { "firstName", FieldNames.Address.ChristianName },
                { "lastName", FieldNames.Address.Name },
                { "position", FieldNames.Address.Function },
                { "department", FieldNames.Address.Department },
                { "company", FieldNames.Address.CompanyName },
                { "street", FieldNames.Address.Street.Index(1) },
                { "zipcode", FieldNames.Address.Zip.Index(1) },
                { "city", FieldNames.Address.Town.Index(1) },
                { "state", FieldNames.Address.State.Index(1) },
                { "postbox", FieldNames.Address.POBox.Index(1) },
                { "mobile", FieldNames.Address.Phone.Index(2) },
                { "phone", FieldNames.Address.Phone.Index(4) },
                { "email", FieldNames.Address.Email.Index(1) },
                { "email1", FieldNames.Address.Email.Index(3) },
                { "fax", FieldNames.Address.Fax.Index(1) },
                { "url", FieldNames.Address.Website.Index(1) },
                { "url1", FieldNames.Address.Website.Index(5) },
            };


        private readonly IFeatureSet _featureSet;
        private readonly IBusinessCardCaptureService _businessCardCaptureService;
        private readonly DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize.IBusinessCardRecognitionService _businessCardRecognitionService;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IDialogManager _dialogManager;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly ICountryRepository _countryRepository;
        private readonly IImageManipulationService _imageManipulationService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAppSpecificStrings _appSpecificStrings;

        /// <summary>
        /// Scanning is offered only when both the feature flag and the recognition service report
        /// availability.
        /// </summary>
        public bool IsAvailable => _featureSet.BusinessCardScanning.IsAvailable && _businessCardRecognitionService.IsAvailable;


        public BusinessCardScannerService(IFeatureSet featureSet, IBusinessCardCaptureService businessCardCaptureService, DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize.IBusinessCardRecognitionService businessCardRecognitionService, IStorageItemRepository storageItemRepository, IDialogManager dialogManager, ICustomPopupFactory customPopupFactory, ICountryRepository countryRepository, IImageManipulationService imageManipulationService, IDeviceInfoProvider deviceInfoProvider, IAppSpecificStrings appSpecificStrings)
        {
            _featureSet = featureSet;
            _businessCardCaptureService = businessCardCaptureService;
            _businessCardRecognitionService = businessCardRecognitionService;
            _storageItemRepository = storageItemRepository;
            _dialogManager = dialogManager;
            _customPopupFactory = customPopupFactory;
            _countryRepository = countryRepository;
            _imageManipulationService = imageManipulationService;
            _deviceInfoProvider = deviceInfoProvider;
            _appSpecificStrings = appSpecificStrings;
        }


        /// <summary>
        /// Only asks the capture service; unlike the scan entry points, it does not check the
        /// network.
        /// </summary>
        public async Task<bool> CanCaptureAsync()
        {
            return await _businessCardCaptureService.IsAvailableAsync();
        }

        /// <summary>
        /// Returns null when offline, when front capture or recognition is cancelled or fails, or
        /// when the preview is dismissed.
        /// </summary>
        public async Task<BusinessCardDataObject> ScanFromNewCaptureAsync()
        {
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                await _dialogManager.ShowDialogAsync(ModelStrings.DialogHintTitle, ModelStrings.ErrorMessageRequireInternetConnection);
                return null;
            }

            // One GUID names both sides, so a capture pair shares a prefix, for example
            // "{guid}-front.jpg" and "{guid}-back.jpg" in the business card folder.
            var fileName = GUID.Generate().ToString();

            var frontFileName = $"{fileName}-front.jpg";
            var frontFile = _storageItemRepository.BusinessCardFolder.GetFile(frontFileName);

            var backFileName = $"{fileName}-back.jpg";
            var backFile = _storageItemRepository.BusinessCardFolder.GetFile(backFileName);

            // Deferred: it runs only if the user picks ScanBackSide in the preview. Returning null
            // on cancel or failure leaves the earlier recognized fields in place, so the preview
            // simply reappears.
            async Task<ICrossPlatformFile> CaptureBackImageFile()
            {
                try
                {
                    return (await _businessCardCaptureService.CaptureAsync(backFile)).Success ? backFile : null;
                }
                catch (BusinessCardCaptureCancelledException)
                {
                    return null;
                }
                catch (BusinessCardCaptureFailedException ex)
                {
                    await _dialogManager.ShowDialogAsync(ModelStrings.ErrorTitle, ex.ErrorMessageToDisplay);
                    return null;
                }
            }

            // Passing the delegate makes the preview offer a back-side scan; fresh captures may
            // always be archived.
            var session = new BusinessCardScanningSession(frontFile, CaptureBackImageFile, true);
            // If front capture does not succeed, RecognizedFields stays null and ProcessAsync
            // returns null without showing a preview.
            await CaptureAndRecognizeFrontSide(session);
            return await ProcessAsync(session);
        }

        public async Task<BusinessCardDataObject> ScanFromExistingAsync(ICrossPlatformFile image, bool allowArchivingImage)
        {
            // The cast selects the constructor taking a back file, since a bare null would fit
            // both the file and the delegate overloads.
            return await ScanFromExistingAsync(new BusinessCardScanningSession(image, (ICrossPlatformFile)null, allowArchivingImage));
        }

        public async Task<BusinessCardDataObject> ScanFromExistingAsync(ICrossPlatformFile frontImage, ICrossPlatformFile backImage, bool allowArchivingImage)
        {
            return await ScanFromExistingAsync(new BusinessCardScanningSession(frontImage, backImage, allowArchivingImage));
        }

        /// <summary>
        /// The back image is fetched through the delegate only when the preview requests it.
        /// </summary>
        public async Task<BusinessCardDataObject> ScanFromExistingAsync(ICrossPlatformFile frontImage, Func<Task<ICrossPlatformFile>> backImageScanFunc, bool allowArchivingImage)
        {
            return await ScanFromExistingAsync(new BusinessCardScanningSession(frontImage, backImageScanFunc, allowArchivingImage));
        }

        /// <summary>
        /// Common path for supplied images: network check, type check, recognition, then preview. A
        /// non-null result with zero fields shows a hint and stops here. A null result (cancelled
        /// or failed recognition) passes on to ProcessAsync, which returns null.
        /// </summary>
        private async Task<BusinessCardDataObject> ScanFromExistingAsync(BusinessCardScanningSession session)
        {
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                await _dialogManager.ShowDialogAsync(ModelStrings.DialogHintTitle, ModelStrings.ErrorMessageRequireInternetConnection);
                return null;
            }

            // A missing side skips the check; any side that is present must be PNG or JPEG.
            if (!(session.FrontImageFile == null || IsValidImageType(session.FrontImageFile.ContentType)) ||
                !(session.BackImageFile == null || IsValidImageType(session.BackImageFile.ContentType)))
            {
                await _dialogManager.ShowDialogAsync(ModelStrings.BusinessCardScannerUnsupportedImageFileTypeTitle, ModelStrings.BusinessCardScannerUnsupportedImageFileTypeMessage);
                return null;
            }

            // When only a delegate was given, BackImageFile is still null here, so only the front
            // side is recognized.
            session.RecognizedFields = await RecognizeImageAsync(session.FrontImageFile, session.BackImageFile);
            if (session.RecognizedFields != null && session.RecognizedFields.Count == 0)
            {
                await _dialogManager.ShowDialogAsync(ModelStrings.DialogHintTitle, ModelStrings.BusinessCardScannerNoRecognizedFieldsMessage);
                return null;
            }

            return await ProcessAsync(session);
        }


        /// <summary>
        /// The MIME type must be valid and match case-insensitively, so "IMAGE/PNG" passes, while
        /// "image/jpg" or "image/gif" do not.
        /// </summary>
        private bool IsValidImageType(ContentType contentType)
        {
            return contentType.MimeTypeValid && ("image/png".Equals(contentType.MimeType, StringComparison.OrdinalIgnoreCase) || "image/jpeg".Equals(contentType.MimeType, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// The capture service writes into the session's front file. Cancellation returns silently
        /// and failure shows its message; in both cases RecognizedFields remains unset.
        /// </summary>
        private async Task CaptureAndRecognizeFrontSide(BusinessCardScanningSession session)
        {
            try
            {
                if (!(await _businessCardCaptureService.CaptureAsync(session.FrontImageFile)).Success)
                {
                    return;
                }
            }
            catch (BusinessCardCaptureCancelledException)
            {
                return;
            }
            catch (BusinessCardCaptureFailedException ex)
            {
                await _dialogManager.ShowDialogAsync(ModelStrings.ErrorTitle, ex.ErrorMessageToDisplay);
                return;
            }

            session.RecognizedFields = await RecognizeImageAsync(session.FrontImageFile);
        }

        /// <summary>
        /// The delegate's result overwrites BackImageFile even when it is null; in that case the
        /// previous recognized fields are kept.
        /// </summary>
        private async Task CaptureAndRecognizeBackSideAsync(BusinessCardScanningSession session)
        {
            if (session.BackImageScanFunc != null)
            {
                session.BackImageFile = await session.BackImageScanFunc();
            }

            if (session.BackImageFile == null) return;

            // Recognizing both sides replaces the front-only fields. If this recognition fails,
            // RecognizedFields becomes null and the next ProcessAsync round returns null.
            session.RecognizedFields = await RecognizeImageAsync(session.FrontImageFile, session.BackImageFile);
        }


        /// <summary>
        /// Each ScanBackSide choice re-enters this method with the updated session. Recursion stops
        /// on Continue, on any other action, on a dismissed preview or when the fields are null.
        /// </summary>
        private async Task<BusinessCardDataObject> ProcessAsync(BusinessCardScanningSession session)
        {
            if (session.RecognizedFields == null)
            {
                return null;
            }

            var result = await PreviewAsync(session);
            if (result == null)
            {
                return null;
            }

            switch (result.Action)
            {
                case BusinessCardPreviewResultAction.Continue:
                    return await MapBusinessCardFieldsAsync(session, result);

                case BusinessCardPreviewResultAction.ScanBackSide:
                    await CaptureAndRecognizeBackSideAsync(session);
                    return await ProcessAsync(session);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Cancellation yields null silently; recognition failure shows its message and yields
        /// null. Other exception types propagate to the caller.
        /// </summary>
        private async Task<RecognizedBusinessCardFields> RecognizeImageAsync(ICrossPlatformFile frontImageFile, ICrossPlatformFile backImageFile = null)
        {
            try
            {
                if (backImageFile == null)
                {
                    return await _businessCardRecognitionService.RecognizeAsync(frontImageFile);
                }
                else
                {
                    return await _businessCardRecognitionService.RecognizeAsync(frontImageFile, backImageFile);
                }
            }
            catch (BusinessCardRecognitionCancelledException)
            {
                return null;
            }
            catch (BusinessCardRecognitionFailedException ex)
            {
                // Uses ShowDialog without awaiting, unlike the awaited ShowDialogAsync calls
                // elsewhere in this class.
                _dialogManager.ShowDialog(ModelStrings.DialogHintTitle, ex.ErrorMessageToDisplay);
                return null;
            }
        }

        /// <summary>
        /// The form receives the recognized fields, both images, whether a back scan is possible (a
        /// delegate is present) and whether archiving is allowed.
        /// </summary>
        private async Task<BusinessCardPreviewResult> PreviewAsync(BusinessCardScanningSession session)
        {
            var formContent =
                new BusinessCardPreviewFormContent(_appSpecificStrings, session.RecognizedFields,
                    session.FrontImageFile, session.BackImageFile, session.BackImageScanFunc != null,
                    session.AllowArchivingImage);

            var modalFormResult = await InteractableTaskExecutor.YieldAndAwaitAsync(
                _customPopupFactory.CreateOverlayPopup(formContent)
                                   .ShowModalAsync());
            // A modal result that carries no BusinessCardPreviewResult, such as a dismissed popup,
            // is treated as cancel.
            if (modalFormResult.TryGetResultObject<BusinessCardPreviewResult>(out var previewResult))
            {
                return previewResult;
            }

            return null;
        }


        /// <summary>
        /// Maps the fields returned by the preview, which may have been edited, rather than
        /// session.RecognizedFields. Field order is mapped ids first, then the country, then the
        /// notes.
        /// </summary>
        private async Task<BusinessCardDataObject> MapBusinessCardFieldsAsync(BusinessCardScanningSession session, BusinessCardPreviewResult result)
        {
            var businessCardDataObject = new BusinessCardDataObject();

            // The image is attached only when the user chose to save it and the session permits
            // archiving.
            if (result.SaveImage && session.AllowArchivingImage)
            {
                businessCardDataObject.BusinessCardImageFile = await CreateBusinessCardImageAsync(session);
            }

            // With no fields, the result carries at most the image.
            if (result.Fields == null) return businessCardDataObject;

            foreach (var field in result.Fields)
            {
                if (TryGetAddressFieldName(field.Key, out var fieldName))
                {
                    businessCardDataObject.Fields[fieldName] = field.Value;
                }
            }

            // The country is written to Country slot 1 only when a code can be found.
            if (TryGetCountryCode(result.Fields, out var countryCode))
            {
                businessCardDataObject.Fields[FieldNames.Address.Country.Index(1)] = countryCode;
            }

            // Values the recognizer could not place are gathered into the Notes2 field.
            if (result.Fields.Notes.Any())
            {
                businessCardDataObject.Fields[FieldNames.Notes2] = CreateNotes(result.Fields.Notes);
            }

            return businessCardDataObject;
        }

        /// <summary>
        /// With no back side, the front file itself is returned. Otherwise a new GUID-named
        /// combined file is created in the front image's folder.
        /// </summary>
        private async Task<ICrossPlatformFile> CreateBusinessCardImageAsync(BusinessCardScanningSession session)
        {
            if (session.BackImageFile == null) return session.FrontImageFile;

            try
            {
                var combinedImageFileName = $"{GUID.Generate()}-combined.jpg";
                var combinedImageFile = session.FrontImageFile.Folder.GetFile(combinedImageFileName);
                await _imageManipulationService.CombineImageFilesAsync(session.FrontImageFile, session.BackImageFile,
                    combinedImageFile);

                return combinedImageFile;
            }
            catch (ImageManipulationException ex)
            {
                Logger.Error("Failed to combine business card front and back side image", ex);
                return session.FrontImageFile;
            }
        }


        /// <summary>
        /// An explicit code wins over a name lookup. If CountryCode is "  " and Country is a name,
        /// the repository resolves the name. If both are blank, the method returns false with
        /// countryCode null.
        /// </summary>
        private bool TryGetCountryCode(RecognizedBusinessCardFields fields, out string countryCode)
        {
            countryCode = null;
            if (!string.IsNullOrWhiteSpace(fields.CountryCode))
            {
                countryCode = fields.CountryCode;
                return true;
            }
            if (!string.IsNullOrWhiteSpace(fields.Country) && _countryRepository.TryGetIsoCodeFromCountryName(fields.Country, out countryCode))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Produces the caption, CRLF, non-blank values joined by CRLF, CRLF and a dashed line. For
        /// ["A", " ", "B"] that is caption, "A", "B" on separate lines, then the dashes. If every
        /// value is blank, the caption is followed by two CRLFs and the dashes.
        /// </summary>
        private string CreateNotes(IReadOnlyList<string> unmappedValues)
        {
            var notes = new StringBuilder();
            notes.Append(ModelStrings.BusinessCardScannerUnrecognizedFieldsListCaption);
            notes.Append("\r\n");
            notes.Append(string.Join("\r\n", unmappedValues.Where(value => !String.IsNullOrWhiteSpace(value))));
            notes.Append("\r\n");
            notes.Append("--------------------------");

            return notes.ToString();
        }

        /// <summary>
        /// Exact, case-sensitive match against the mapping table; "Email" would not match "email".
        /// </summary>
        private bool TryGetAddressFieldName(string fieldId, out FieldName fieldName)
        {
            return FieldIdNameMapping.TryGetValue(fieldId, out fieldName);
        }


        /// <summary>
        /// Mutable state carried across capture, recognition and preview rounds; BackImageFile and
        /// RecognizedFields change as the back side is added.
        /// </summary>
        private class BusinessCardScanningSession
        {
            public ICrossPlatformFile FrontImageFile { get; }
            public ICrossPlatformFile BackImageFile { get; set; }
            public Func<Task<ICrossPlatformFile>> BackImageScanFunc { get; }
            public bool AllowArchivingImage { get; }

            public RecognizedBusinessCardFields RecognizedFields { get; set; }


            /// <summary>
            /// No delegate is set here, so the preview offers no back-side scan.
            /// </summary>
            public BusinessCardScanningSession(ICrossPlatformFile frontImageFile, ICrossPlatformFile backImageFile, bool allowArchivingImage)
            {
                FrontImageFile = frontImageFile;
                BackImageFile = backImageFile;
                AllowArchivingImage = allowArchivingImage;
            }

            /// <summary>
            /// The back file stays null until the delegate is invoked.
            /// </summary>
            public BusinessCardScanningSession(ICrossPlatformFile frontImageFile, Func<Task<ICrossPlatformFile>> backImageScanFunc, bool allowArchivingImage)
            {
                FrontImageFile = frontImageFile;
                BackImageScanFunc = backImageScanFunc;
                AllowArchivingImage = allowArchivingImage;
            }
        }
    }
}
