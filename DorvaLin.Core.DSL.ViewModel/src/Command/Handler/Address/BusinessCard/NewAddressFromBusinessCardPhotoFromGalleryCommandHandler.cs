/*
 * Creates an address from a business card by letting the user pick one photo from the gallery and
 * handing it to the business card scanner service. The base class runs the creation flow and calls
 * GetBusinessCardAsync to obtain the card; this handler supplies the photo and adds the scanner's
 * availability to the base check. PickPhotoAsync serves twice: once for the first pick, and again
 * as a delegate passed to the scanner, which gives the scanner a way to request a further pick. An
 * empty pick ends the attempt with a null card and no scan.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    [HandlerForCommand(CommandId)]
    public class NewAddressFromBusinessCardPhotoFromGalleryCommandHandler
        : NewAddressFromBusinessCardCommandHandlerBase
    {
        /// <summary>
        /// Hides the base CommandId with this handler's own id. The attribute above registers the
        /// handler under it, and the options base lists it in CommandIds.
        /// </summary>
        public new const string CommandId = "dorvalin.internal.NewAddressFromBusinessCardPhotoFromGallery";

        private readonly IBusinessCardScannerService _businessCardScannerService;
        private readonly ICrossFilePicker _filePicker;

        public NewAddressFromBusinessCardPhotoFromGalleryCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            IBusinessCardScannerService businessCardScannerService,
            ICrossFilePicker filePicker)
            : base(
                objectTypeDefinitionRepository,
                businessCardAddressCreationService,
                windowManager,
                dataObjectRepository)
        {
            _businessCardScannerService = businessCardScannerService;
            _filePicker = filePicker;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // The base state takes precedence: NotExecutable or Indeterminate from the base is
            // returned unchanged, and the scanner is only consulted when the base says Executable.
            CommandCanExecuteState baseCanExecuteState = base.CanExecute();
            if (baseCanExecuteState != CommandCanExecuteState.Executable)
            {
                return baseCanExecuteState;
            }

            if (!_businessCardScannerService.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        protected override async Task<BusinessCardDataObject> GetBusinessCardAsync(CancellationToken cancellationToken)
        {
            ICrossPlatformFile photoFile = await PickPhotoAsync();
            // A cancelled or empty pick reaches here as null and returns null without calling the
            // scanner.
            if (photoFile == null)
            {
                return null;
            }

            return
                await
                    _businessCardScannerService.ScanFromExistingAsync(photoFile, PickPhotoAsync, useCaching: true);
        }

        private async Task<ICrossPlatformFile> PickPhotoAsync()
        {
            FilePickerResult result =
                await
                    _filePicker.ChoosePhoto(
                        Strings.BusinessCardLinkFieldActionSelectFromGallery,
                        FilePickMode.PhotoFromGallerySingleOnly);
            // The null-conditional turns a null picker result into a null file, so callers only
            // have to check one null.
            return result?.SingleFile;
        }
    }
}
