/*
 * Exports an address record as a vCard file and hands it to the platform share mechanism.
 * CanExecute enables the command only once the CompleteCoreDataObjectCommandTask yields an object
 * of the address type. ExecuteAsync awaits the same task, builds a business card, turns it into
 * vCard text, writes it to a temporary file and shares that file. If the card image cannot be
 * loaded, the user may send the card without it; any other failure is logged and shown as a
 * generic error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address;

[HandlerForCommand("smartdesign.address.vcard_export")]
public class ShareAddressAsVCardCommandHandler : CommandHandler<ShareAddressAsVCardCommandHandler.ShareAddressAsVCardCommandParameters>
{
    private static readonly ILogger Logger = LogManager.Get<ShareAddressAsVCardCommandHandler>();
    
    private readonly IBusinessCardFactory _businessCardFactory;
    private readonly IVCardCreator _vCardCreator;
    private readonly IStorageItemRepository _storageItemRepository;
    private readonly ISystemServices _systemServices;
    private readonly IDialogManager _dialogManager;
        
    /// <summary>
    /// Both CanExecute and ExecuteAsync read the target object through this one task instance.
    /// </summary>
    private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

    public ShareAddressAsVCardCommandHandler(
        IBusinessCardFactory businessCardFactory,
        IVCardCreator vCardCreator,
        IStorageItemRepository storageItemRepository,
        ISystemServices systemServices,
        IDialogManager dialogManager,
        IDataObjectRepository dataObjectRepository)
    {
        _businessCardFactory = businessCardFactory;
        _vCardCreator = vCardCreator;
        _storageItemRepository = storageItemRepository;
        _systemServices = systemServices;
        _dialogManager = dialogManager;
        _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
    }
        
    public override CommandCanExecuteState CanExecute()
    {
        // While the task has no result yet, the state stays undecided rather than disabled, so the
        // command is not rejected before the object has loaded.
        if (!_completeCoreDataObjectCommandTask.TryGetResult(out var contactCoreDataObject))
        {
            return CommandCanExecuteState.Indeterminate;
        }

        // A null object or any other object type name disables the command.
        if (contactCoreDataObject == null || contactCoreDataObject.ObjectTypeName != ObjectTypeNames.Address)
        {
            return CommandCanExecuteState.NotExecutable;
        }

        return CommandCanExecuteState.Executable;
    }
        
    public sealed class ShareAddressAsVCardCommandParameters : CommandParameters
    {
        public BusinessCardCreationOptions? BusinessCardCreationOptions { get; set; }
    }

    public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // A null Parameters object and a null option both fall back to the complete set of
            // card options.
            BusinessCardCreationOptions options = this.Parameters?.BusinessCardCreationOptions ?? BusinessCardCreationOptions.Complete;
            ICoreDataObject? coreDataObject = await this._completeCoreDataObjectCommandTask.GetResultAsync();
            try
            {
                await this.ShareAddressAsVCardAsync(coreDataObject, options);
                return CommandResult.Success;
            }
            catch (BusinessCardCreationImageLoadingException exception)
            {
                // Only image-loading failures land here, and the user chooses between sending
                // without the image and cancelling.
                Logger.Warn("Failed to load address image", exception);

                DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.BusinessCardSharingImageLoadingErrorMessage)
                    .WithPositiveAction(Strings.BusinessCardSharingSendWithoutImageButtonLabel)
                    .WithNegativeAction(Strings.DialogCancel)
                    .Build();
                    
                DialogResult dialogResult = await this._dialogManager.ShowDialogAsync(dialog);
                // Only an explicit Negative result cancels, so any other dialog result goes on to
                // the retry.
                if (dialogResult == DialogResult.Negative)
                {
                    return CommandResult.Failure;
                }

                // The retry copies the options with only IncludeImage switched off; if it throws
                // again, the outer catch handles it.
                await this.ShareAddressAsVCardAsync(coreDataObject, options with { IncludeImage = false });
                return CommandResult.Success;
            }
        }
        catch (Exception exception)
        {
            // Every other exception lands here, including those thrown by the retry or by the
            // image dialog.
            Logger.Error("Failed to share address", exception);

            await this._dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
            return CommandResult.Failure;
        }
    }

    /// <summary>
    /// The card is created, turned into vCard text and written to a temporary file named after the
    /// card, and only then is the file shared, so it is complete when offered.
    /// </summary>
    private async Task ShareAddressAsVCardAsync(ICoreDataObject coreDataObject, BusinessCardCreationOptions options)
    {
        Features.BusinessCard.BusinessCard businessCard = await this._businessCardFactory.CreateAsync(coreDataObject, options);
        string vCardString = await this._vCardCreator.CreateAsync(businessCard);

        string fileName = this.CreateFileName(businessCard);
        ICrossPlatformFile vCardFile = this._storageItemRepository.GetTemporaryFile(fileName, new ContentType("text/vcard"));
        await vCardFile.WriteStringAsync(vCardString);
            
        await this._systemServices.ShareFileAsync(vCardFile, fileName);
    }
        
    /// <summary>
    /// A company card is named after its company name, and any other card joins first and last name
    /// with a space and trims the result, so "Ann" with an empty last name gives "Ann". An empty
    /// result, for example a null company name or two empty names, becomes "address". When the
    /// lookup finds an extension registered for text/vcard, it is appended after a dot; otherwise
    /// the bare name is returned.
    /// </summary>
    private string CreateFileName(Features.BusinessCard.BusinessCard businessCard)
    {
        string filenameWithoutExtension;
        if (businessCard.Type == Features.BusinessCard.BusinessCard.BusinessCardType.Company)
        {
            filenameWithoutExtension = businessCard.CompanyName;
        }
        else
        {
            filenameWithoutExtension = (businessCard.FirstName + " " + businessCard.LastName).Trim();
        }

        if (string.IsNullOrEmpty(filenameWithoutExtension))
        {
            filenameWithoutExtension = "address";
        }

        if (!MimeTypes.TryGetExtensionForMimeType("text/vcard", out var extension))
        {
            return filenameWithoutExtension;
        }
            
        return filenameWithoutExtension + "." + extension;
    }
}
