/*
 * Offers creating an address from a business card photo taken with the camera. The command is
 * enabled only when the base checks pass, the scanner service is available and an asynchronous
 * capture-capability check has come back true. Running the command scans a new capture, and the
 * base class turns the result into an address.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    /// <summary>Command Handler for creating a <see cref="Address" /> with Info from a Business Card.</summary>
    [HandlerForCommand(CommandId)]
    public class NewAddressFromBusinessCardPhotoFromCameraCommandHandler : NewAddressFromBusinessCardCommandHandlerBase
    {
        /// <summary>Defines the unique identifier of the handled command.</summary>
        public new const string CommandId = "dorvalin.internal.NewAddressFromBusinessCardPhotoFromCamera";

        private readonly IBusinessCardScannerService _businessCardScannerService;

        /// <summary>
        /// Holds the result of the scanner's CanCaptureAsync check, so CanExecute can read it
        /// without blocking.
        /// </summary>
        private readonly CommandTask<bool> _scanningAvailableTask;

        public NewAddressFromBusinessCardPhotoFromCameraCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            IBusinessCardScannerService businessCardScannerService)
            : base(objectTypeDefinitionRepository, businessCardAddressCreationService, windowManager,
                dataObjectRepository)
        {
            _businessCardScannerService = businessCardScannerService;

            // The check is tied to this handler and started here, so its result is usually ready
            // or on its way by the time CanExecute is first asked.
            _scanningAvailableTask = new CommandTask<bool>(this, _businessCardScannerService.CanCaptureAsync);
        }

        /// <inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            var canExecute= base.CanExecute();

            // A base state other than Executable, including Indeterminate, is passed through as
            // is, so the scanner checks only narrow an otherwise runnable command.
            if (canExecute != CommandCanExecuteState.Executable)
            {
                return canExecute;
            }

            if (!_businessCardScannerService.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            // While the capability check has not finished, the state stays Indeterminate instead
            // of guessing either way.
            if (!_scanningAvailableTask.TryGetResult(out var result))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            if (!result)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            return CommandCanExecuteState.Executable;
        }

        /// <inheritdoc />
        protected override async Task<BusinessCardDataObject> GetBusinessCardAsync(CancellationToken cancellationToken)
        {
            // Each call starts a fresh camera capture through the scanner service instead of
            // reading an existing image.
            return await _businessCardScannerService.ScanFromNewCaptureAsync();
        }
    }
}
