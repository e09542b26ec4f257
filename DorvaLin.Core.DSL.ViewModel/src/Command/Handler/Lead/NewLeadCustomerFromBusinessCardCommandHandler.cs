/*
 * Creates a customer address from the business card images linked to an editable lead, then links
 * that address back to the lead. ExecuteAsync rechecks CanExecute and needs a network connection.
 * It downloads the front and back images into the business card folder behind a progress popup,
 * scans them, and has the creation service build an address. It then updates the lead's contact
 * person and account links and attaches the image documents to the new address. CanExecute reads
 * the lead through a shared task that may not have resolved yet. Each save edits a clone and
 * forwards the caller's cancellation token to a fresh source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Lead
{
    /// <summary>
    /// Four command identifiers route to this one handler, so the plain and the from-businesscard
    /// variants under both prefixes run the same flow.
    /// </summary>
    [HandlerForCommand("smartdesign.lead.new_lead_customer")]
    [HandlerForCommand("smartdesign.lead.new_lead_customer_from_businesscard")]
    [HandlerForCommand("smartdesignx.lead.new_lead_customer")]
    [HandlerForCommand("smartdesignx.lead.new_lead_customer_from_businesscard")]
    public class NewLeadCustomerFromBusinessCardCommandHandler : CommandHandler
    {
        private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<NewLeadCustomerFromBusinessCardCommandHandler>();

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBusinessCardScannerService _businessCardScannerService;
        private readonly IBusinessCardAddressCreationService _businessCardAddressCreationService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        /// <summary>
        /// Resolves the command's core data object. CanExecute only peeks at its result without
        /// waiting, while ExecuteAsync awaits it.
        /// </summary>
        private readonly Command.Util.CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public NewLeadCustomerFromBusinessCardCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardScannerService businessCardScannerService,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            IDataObjectRepository dataObjectRepository,
            IStorageItemRepository storageItemRepository,
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _businessCardScannerService = businessCardScannerService;
            _businessCardAddressCreationService = businessCardAddressCreationService;
            _deviceInfoProvider = deviceInfoProvider;
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _dataObjectRepository = dataObjectRepository;
            _storageItemRepository = storageItemRepository;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            // The task receives this handler, so it resolves the object for this handler's own
            // command.
            _completeCoreDataObjectCommandTask = new Command.Util.CompleteCoreDataObjectCommandTask(_dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Address creation rights, lead edit rights, a non-search source form and an available
            // scanner are all required before the lead itself is inspected.
            if (TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var addressObjectTypeDefinition) && addressObjectTypeDefinition.CanCreate &&
                TryGetObjectTypeDefinition(ObjectTypeNames.Lead, out var leadObjectTypeDefinition) && leadObjectTypeDefinition.CanEdit && ExecutionContext.SourceForm?.Mode != FormState.Search && _businessCardScannerService.IsAvailable)
            {
                // The lead may still be loading, so the state stays open instead of being reported
                // as not executable.
                if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
                    return CommandCanExecuteState.Indeterminate;

                return coreDataObject != null && coreDataObject.ObjectTypeName == ObjectTypeNames.Lead && coreDataObject.Editable ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Only NotExecutable stops execution here. An Indeterminate state goes on, because the
            // lead is awaited and checked again below.
            if (CanExecute() == CommandCanExecuteState.NotExecutable)
                return CommandResult.Failure;

            // Checked before any popup opens, since every following step downloads from or saves
            // to the backend.
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            // The finally block closes this popup on every exit from the try, including the early
            // return when the lead is not usable.
            var downloadProgressPopup = ProgressPopupBuilder.CreateWithCaption(Strings.BusinessCardDownloading).Build(_popupViewModelFactory, _windowManager);
            downloadProgressPopup.Show();

            // Declared outside the try so the values assigned inside stay usable after the popup
            // closes.
            ICoreDataObject leadCoreDataObject;
            ICoreLink frontImageLink, backImageLink;
            ICrossPlatformFile frontImageFile, backImageFile;

            try
            {
                leadCoreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
                if (leadCoreDataObject == null || !leadCoreDataObject.Editable || leadCoreDataObject.ObjectTypeName != ObjectTypeNames.Lead)
                    return CommandResult.Failure;

                // A lead field without a link gives a null link. The download then returns null
                // for that side instead of failing.
                frontImageLink = await GetImageDocumentLink(leadCoreDataObject, FieldNames.Lead.BusinessCardFrontLink);
                backImageLink = await GetImageDocumentLink(leadCoreDataObject, FieldNames.Lead.BusinessCardBackLink);
                frontImageFile = await DownloadLinkedImageFileAsync(frontImageLink, cancellationToken);
                backImageFile = await DownloadLinkedImageFileAsync(backImageLink, cancellationToken);
            }
            catch (Exception exception)
            {
                // Downloads catch their own errors, so this mainly covers resolving the lead and
                // reading its link fields.
                Logger.Error("Failed to get linked business card images", exception);
                return CommandResult.Failure;
            }
            finally
            {
                downloadProgressPopup.Close();
            }

            // One image is enough. The command fails only when neither side produced a file, for
            // example when both links are missing or both downloads failed.
            if (frontImageFile == null && backImageFile == null)
            {
                await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.BusinessCardNoLinkedImagesMessage);
                return CommandResult.Failure;
            }

            // A null scan result ends the command here without a dialog.
            var businessCard = await ScanBusinessCardAsync(frontImageFile, backImageFile);
            if (businessCard == null)
                return CommandResult.Failure;

            var addressCoreDataObject = await CreateAddressAsync(businessCard);
            if (addressCoreDataObject == null)
                return CommandResult.Failure;

            try
            {
                // The lead is saved before the address. If the second update throws, the lead
                // keeps its new links, because nothing here reverts it, and the user sees the
                // linking error.
                await ExecutionContext.ExecuteWithProgressAsync(async () =>
                {
                    await LinkLeadToCustomerAndContactPersonAsync(leadCoreDataObject, addressCoreDataObject, cancellationToken);
                    await LinkBusinessCardToCustomerAsync(addressCoreDataObject, frontImageLink, backImageLink, cancellationToken);
                });

                return CommandResult.Success;
            }
            catch (Exception exception)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageLinkingLeadAddressFailed);
                Logger.Error("Failed linking address to lead", exception);
                return CommandResult.Failure;
            }
        }

        private bool TryGetObjectTypeDefinition(ObjectTypeName objectTypeName, out Model.Data.IObjectTypeDefinition objectTypeDefinition)
        {
            return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out objectTypeDefinition);
        }

        /// <summary>
        /// Creation errors are logged and turned into null, which ExecuteAsync treats as failure.
        /// </summary>
        private async Task<ICoreDataObject> CreateAddressAsync(BusinessCardDataObject businessCardDataObject)
        {
            try
            {
                return await _businessCardAddressCreationService.CreateAddressAsync(businessCardDataObject);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to create address from business card", exception);
                return null;
            }
        }

        /// <summary>
        /// Sets the lead's contact person to the new address. The account link gets the address's
        /// primary organisation when one is set, and otherwise the address itself. If the
        /// organisation GUID is set but fails to load, primaryCustomer becomes null and the account
        /// link is left unchanged. With no contact person link, the organisation is never looked
        /// up.
        /// </summary>
        private async Task LinkLeadToCustomerAndContactPersonAsync(ICoreDataObject leadCoreDataObject, ICoreDataObject addressCoreDataObject, CancellationToken cancellationToken)
        {
            // Changes go to an editing clone from the factory, and that clone is what gets saved.
            var clonedLeadCoreDataObject = _coreDataObjectFactory.CloneForEditing(leadCoreDataObject);
            var leadContactPersonLink = clonedLeadCoreDataObject[FieldNames.Lead.ContactPersonLink].GetValue<ILinkValue>();
            var primaryCustomer = addressCoreDataObject;

            if (leadContactPersonLink != null)
            {
                await leadContactPersonLink.SetLinkTargetAsync(addressCoreDataObject);

                var addressOrganisationGuid = addressCoreDataObject[FieldNames.Address.PrimaryOrganisation].GetValue<LorleRix.DomainEntity.GUID>();
                if (addressOrganisationGuid != null)
                    primaryCustomer = await GetAddressAsync(addressCoreDataObject.ObjectType, addressOrganisationGuid);
            }

            var accountInformationLink = clonedLeadCoreDataObject[FieldNames.Lead.AccountInformationLink].GetValue<ILinkValue>();
            if (accountInformationLink != null && primaryCustomer != null)
                await accountInformationLink.SetLinkTargetAsync(primaryCustomer);

            // The registration forwards the caller's cancellation to the source only while
            // UpdateAsync runs, and the using ends it afterwards.
            var cancellationTokenSource = new CancellationTokenSource();
            using (cancellationToken.Register(() => cancellationTokenSource.Cancel()))
            {
                await _dataObjectRepository.UpdateAsync(clonedLeadCoreDataObject, true, cancellationTokenSource);
            }
        }

        /// <summary>
        /// Load errors are logged and mapped to null, so a missing organisation only skips the
        /// account link.
        /// </summary>
        private async Task<ICoreDataObject> GetAddressAsync(Model.Data.ObjectType objectType, GUID guid)
        {
            try
            {
                return await _dataObjectRepository.GetAsync(objectType, guid);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed loading loading address data object when creating customer for lead", exception);
                return null;
            }
        }

        /// <summary>
        /// Adds general links to the same document targets the lead points to, so each image
        /// document ends up linked to both the lead and the address. Nothing is saved when both
        /// links are null.
        /// </summary>
        private async Task LinkBusinessCardToCustomerAsync(ICoreDataObject addressCoreDataObject, ICoreLink frontImageLink, ICoreLink backImageLink, CancellationToken cancellationToken)
        {
            if (frontImageLink != null || backImageLink != null)
            {
                var clonedAddressCoreDataObject = _coreDataObjectFactory.CloneForEditing(addressCoreDataObject);

                if (frontImageLink != null)
                    await clonedAddressCoreDataObject.Links.AddLinkAsync(frontImageLink.TargetObjectType, frontImageLink.TargetGuid, clonedAddressCoreDataObject.Links.GeneralLinkDefinition);

                if (backImageLink != null)
                    await clonedAddressCoreDataObject.Links.AddLinkAsync(backImageLink.TargetObjectType, backImageLink.TargetGuid, clonedAddressCoreDataObject.Links.GeneralLinkDefinition);

                // Same cancellation bridging as the lead update: the caller's token cancels this
                // source only during the save.
                var cancellationTokenSource = new CancellationTokenSource();
                using (cancellationToken.Register(() => cancellationTokenSource.Cancel()))
                {
                    await _dataObjectRepository.UpdateAsync(clonedAddressCoreDataObject, true, cancellationTokenSource);
                }
            }
        }

        /// <summary>
        /// Returns null when the field holds no link value. Otherwise it resolves the link
        /// asynchronously.
        /// </summary>
        private async Task<ICoreLink> GetLinkAsync(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            var linkValue = coreDataObject[fieldName].GetValue<ILinkValue>();
            if (linkValue == null)
                return null;

            return await linkValue.GetLinkAsync();
        }

        private async Task<ICoreLink> GetImageDocumentLink(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            return await GetLinkAsync(coreDataObject, fieldName);
        }

        /// <summary>
        /// A null link gives null without touching the backend. Each download goes to a new file
        /// named by a freshly generated GUID in the business card folder, so repeated runs do not
        /// share a file name. Errors are logged and return null, so one bad side does not stop the
        /// other.
        /// </summary>
        private async Task<ICrossPlatformFile> DownloadLinkedImageFileAsync(ICoreLink imageDocumentLink, CancellationToken cancellationToken)
        {
            if (imageDocumentLink == null)
                return null;

            try
            {
                var imageFile = _storageItemRepository.BusinessCardFolder.GetFile((string)GUID.Generate(), default(ContentType));
                await _backend.DownloadDocument(imageDocumentLink.TargetGuid, imageFile, cancellationToken);

                return imageFile;
            }
            catch (Exception exception)
            {
                Logger.Error("Failed downloading business card image", exception);
                return null;
            }
        }

        /// <summary>
        /// The caller guarantees at least one file. Without a front image, the back image is
        /// scanned alone. With a front image, both are passed even if the back is null.
        /// </summary>
        private async Task<BusinessCardDataObject> ScanBusinessCardAsync(ICrossPlatformFile frontImage, ICrossPlatformFile backImage)
        {
            if (frontImage == null)
                return await _businessCardScannerService.ScanFromExistingAsync(backImage, false);

            return await _businessCardScannerService.ScanFromExistingAsync(frontImage, backImage, false);
        }
    }
}
