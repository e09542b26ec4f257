/*
 * Offers a command that captures a business card with the device scanner and creates a new address
 * from the scanned data. Availability depends on synchronous checks (an address type definition
 * exists and allows creation, and the scanner service is available). It also depends on an
 * asynchronous capture check started once in the constructor. ExecuteAsync repeats the
 * availability check, runs a new capture and passes any resulting card to the address creation
 * service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.BusinessCard
{
    [HandlerForCommand("smartdesign.address.new_from_businesscard")]
    public class NewAddressFromBusinessCardCommandHandler : CommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBusinessCardScannerService _businessCardScannerService;
        private readonly IBusinessCardAddressCreationService _businessCardAddressCreationService;
        /// <summary>
        /// Holds the result of CanCaptureAsync, started at construction through CommandTask so
        /// CanExecute can query it without awaiting.
        /// </summary>
        private readonly CommandTask<bool> _scanningAvailableTask;

        public NewAddressFromBusinessCardCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardScannerService businessCardScannerService,
            IBusinessCardAddressCreationService businessCardAddressCreationService)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _businessCardScannerService = businessCardScannerService;
            _businessCardAddressCreationService = businessCardAddressCreationService;

            _scanningAvailableTask = new CommandTask<bool>(this, _businessCardScannerService.CanCaptureAsync);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // The cheap synchronous checks run first; if any of them fails, the pending capture
            // result does not matter.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var addressDefinition) ||
                !addressDefinition.CanCreate ||
                    !_businessCardScannerService.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // Until the capture check has produced a result, the state is Indeterminate rather
            // than a guess either way.
            if (!_scanningAvailableTask.TryGetResult(out var isScanningAvailable))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            if (!isScanningAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }
            
            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Re-checking here means a call made while the state is still Indeterminate, or has
            // become NotExecutable, counts as failure.
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                return CommandResult.Failure;
            }

            var businessCard = await _businessCardScannerService.ScanFromNewCaptureAsync();
            // A null card from the capture ends the command as a failure, and no address is
            // created.
            if (businessCard == null)
            {
                return CommandResult.Failure;
            }

            await _businessCardAddressCreationService.CreateAddressAsync(businessCard);

            return CommandResult.Success;
        }
    }
}
