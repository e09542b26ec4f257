/*
 * Creates an address from a business card image stored as an archive document. The user picks a
 * jpg, jpeg or png archive document, the file is downloaded to a temporary file under a cancelable
 * progress popup, and the scanner reads it. The scanner also gets a callback that repeats the
 * pick-and-download step when it needs another image. Every picked document is remembered in
 * _linksToCreate, and ConfigureInitializationParameters adds those documents as links on the new
 * address.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    /// <summary>Command Handler for creating a <see cref="Address" /> with Info from a Business Card.</summary>
    [HandlerForCommand(CommandId)]
    public class NewAddressFromBusinessCardPhotoFromDocumentCommandHandler : NewAddressFromBusinessCardCommandHandlerBase
    {
        /// <summary>Defines the unique identifier of the handled command.</summary>
        public new const string CommandId = "dorvalin.internal.NewAddressFromBusinessCardPhotoFromDocument";

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreDataObjectSelector _coreDataObjectSelector;
        private readonly IBusinessCardScannerService _businessCardScannerService;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IBackend _backend;
        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;

        /// <summary>
        /// Filled by PickDocumentAsync on each successful pick, including picks made through the
        /// scanner's retry callback, so more than one document can end up linked.
        /// </summary>
        private readonly List<ICoreDataObject> _linksToCreate = new List<ICoreDataObject>();

        public NewAddressFromBusinessCardPhotoFromDocumentCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICoreDataObjectSelector coreDataObjectSelector,
            IBusinessCardScannerService businessCardScannerService,
            IStorageItemRepository storageItemRepository,
            IBackend backend,
            IPopupViewModelFactory popupViewModelFactory)
            : base(objectTypeDefinitionRepository, businessCardAddressCreationService, windowManager,
                dataObjectRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _coreDataObjectSelector = coreDataObjectSelector;
            _businessCardScannerService = businessCardScannerService;
            _storageItemRepository = storageItemRepository;
            _backend = backend;
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
        }

        /// <inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            var canExecute = base.CanExecute();

            if (canExecute != CommandCanExecuteState.Executable)
            {
                return canExecute;
            }

            // The command is also disabled when the document object type has no definition or
            // cannot be read, because picking a document would then fail.
            if (!_businessCardScannerService.IsAvailable
             || !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Document,
                 out var documentObjectTypeDefinition)
             || !documentObjectTypeDefinition.CanRead)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            return CommandCanExecuteState.Executable;
        }

        /// <inheritdoc />
        protected override async Task<BusinessCardDataObject> GetBusinessCardAsync(CancellationToken cancellationToken)
        {
            var archiveFile = await GetArchiveDocumentImageAsync(cancellationToken);

            // A null file means no document was picked, or the document type could not be
            // resolved, so no business card is returned.
            if (archiveFile == null)
            {
                return null;
            }

            // The callback runs GetArchiveDocumentImageAsync again, so each retry shows the picker
            // and downloads the chosen file.
            return await _businessCardScannerService.ScanFromExistingAsync(archiveFile,
                () => GetArchiveDocumentImageAsync(cancellationToken));
        }

        private async Task<ICrossPlatformFile> GetArchiveDocumentImageAsync(CancellationToken cancellationToken)
        {
            // The picker is awaited through InteractableTaskExecutor.YieldAndAwaitAsync and not
            // awaited directly.
            var documentCoreDataObject = await InteractableTaskExecutor.YieldAndAwaitAsync(PickDocumentAsync());

            if (documentCoreDataObject == null)
            {
                return null;
            }

            return await DownloadArchiveDocumentAsync(documentCoreDataObject, cancellationToken);
        }

        private async Task<ICoreDataObject> PickDocumentAsync()
        {
            // If the document type cannot be resolved, the result is null, the same as when the
            // user cancels.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Document,
                out var documentObjectType))
            {
                return null;
            }

            IQueryFilter documentQueryFilter =
                new StringComparisonFilter(FieldNames.Document.Type, ComparisonOperator.Equal, "ARCHIVE");
            IQueryFilter documentImageQueryFilter =
                new StringComparisonFilter(FieldNames.Document.FileType, ComparisonOperator.Equal, "jpg");
            IQueryFilter documentImageJpegQueryFilter =
                new StringComparisonFilter(FieldNames.Document.FileType, ComparisonOperator.Equal, "jpeg");
            IQueryFilter documentImagePngQueryFilter =
                new StringComparisonFilter(FieldNames.Document.FileType, ComparisonOperator.Equal, "png");

            // The filter accepts only documents of type ARCHIVE with one of the three image file
            // types. For example, an ARCHIVE document with FileType "png" matches, while one with
            // "pdf", or a "png" document of another type, does not.
            var query = new Query
            {
                Filter = new LogicFilter(LogicFilterType.And, documentQueryFilter,
                    new LogicFilter(LogicFilterType.Or, documentImageQueryFilter, documentImageJpegQueryFilter,
                        documentImagePngQueryFilter))
            };

            var documentCoreDataObject =
                await _coreDataObjectSelector.SelectAsync(ExecutionContext.SourceForm, documentObjectType,
                    Definition.Label, true, query);

            // Only a document the user actually picked is queued for linking.
            if (documentCoreDataObject != null)
            {
                _linksToCreate.Add(documentCoreDataObject);
            }

            return documentCoreDataObject;
        }

        private async Task<ICrossPlatformFile> DownloadArchiveDocumentAsync(ICoreDataObject documentCoreDataObject, CancellationToken cancellationToken)
        {
            // Declared outside the try so the finally block can close the popup even when building
            // it or the download fails.
            ProgressPopup progressView = null;

            try
            {
                // The local source is cancelled both by the popup's cancel button and, through the
                // registration below, by the caller's token.
                var cancellationTokenSource = new CancellationTokenSource();

                progressView =
                    ProgressPopupBuilder.CreateWithCaption(Strings.DocumentDownloading)
                        .MakeCancelable(cancellationTokenSource.Cancel)
                        .Build(_popupViewModelFactory, _windowManager);

                progressView.Show();

                // Disposing the registration at the end of the using block unhooks the caller's
                // token once the download is finished.
                using (cancellationToken.Register(cancellationTokenSource.Cancel))
                {
                    // The temporary file is named after the document's GGUID, converted to a
                    // string.
                    var imageFile = _storageItemRepository.GetTemporaryFile((string) documentCoreDataObject.GGUID);

                    // The local source's token reaches the download, so both the popup's cancel
                    // button and the caller's token cancel this call.
                    await _backend.DownloadDocument(documentCoreDataObject.GGUID, imageFile, cancellationTokenSource.Token);

                    // A null file or a file with a valid MIME type is returned unchanged. The
                    // fix-up below runs only for a downloaded file whose content type is not
                    // valid.
                    if (imageFile == null || imageFile.ContentType.MimeTypeValid)
                    {
                        return imageFile;
                    }

                    // The MIME type is derived from the document's FileType field. For example,
                    // "jpg" looks up the MIME type mapped to that extension. A null field value
                    // becomes an empty string, and if no mapping is found the content type stays
                    // as downloaded.
                    if (MimeTypes.TryGetMimeTypeForExtension(
                            documentCoreDataObject[FieldNames.Document.FileType].GetValue<string>() ?? string.Empty,
                            out var mimeType))
                    {
                        imageFile.ContentType = new ContentType(mimeType);
                    }

                    return imageFile;
                }
            }
            finally
            {
                // Closes the progress popup on success, failure or cancellation alike.
                progressView?.Close();
            }
        }
        
        /// <inheritdoc />
        protected override void ConfigureInitializationParameters(
            DataObjectInitializationParametersBuilder builder)
        {
            // The base settings are applied first, and then each picked document is added as a
            // link.
            base.ConfigureInitializationParameters(builder);

            foreach (var coreLink in _linksToCreate)
            {
                // If a document has no Links, null is passed as the link definition instead of
                // throwing.
                builder.AddLink(coreLink, coreLink.Links?.GeneralLinkDefinition);
            }
        }
    }
}
