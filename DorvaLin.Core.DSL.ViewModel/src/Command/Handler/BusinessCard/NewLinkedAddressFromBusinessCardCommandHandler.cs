/*
 * Offers a command that scans a business card and creates an address linked to a source object.
 * The source is either the object the command was started from or the one a link search form
 * carries. CanExecute adds two checks to the plain scan checks: a source object must exist, and
 * the link search form must permit creation. The scanner's capture check runs asynchronously from
 * the constructor. ExecuteAsync resolves the source object again, scans, and passes a configurator
 * that sets the source as the new address's direct ancestor.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.BusinessCard
{
    [HandlerForCommand("smartdesign.address.new_linked_from_businesscard")]
    public class NewLinkedAddressFromBusinessCardCommandHandler : CommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBusinessCardScannerService _businessCardScannerService;
        private readonly IBusinessCardAddressCreationService _businessCardAddressCreationService;
        private readonly IDataObjectRepository _dataObjectRepository;
        /// <summary>
        /// Result of CanCaptureAsync, started once when the handler is built; until it completes,
        /// CanExecute reports Indeterminate.
        /// </summary>
        private readonly CommandTask<bool> _scanningAvailableTask;

        public NewLinkedAddressFromBusinessCardCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardScannerService businessCardScannerService,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IDataObjectRepository dataObjectRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _businessCardScannerService = businessCardScannerService;
            _businessCardAddressCreationService = businessCardAddressCreationService;
            _dataObjectRepository = dataObjectRepository;

            _scanningAvailableTask = new CommandTask<bool>(this, _businessCardScannerService.CanCaptureAsync);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // The source object lookup and the synchronous definition, link-form and scanner
            // checks all run before the asynchronous result is consulted. The object found here is
            // discarded, and ExecuteAsync looks it up again.
            if (!TryGetSourceCoreDataObject(out _) || !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var addressDefinition) ||
                !addressDefinition.CanCreate ||
                    IsHiddenOnLinkSearchForm() ||
                        !_businessCardScannerService.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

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
            // CanExecute is repeated so that an Indeterminate or changed state fails. The source
            // object is fetched again because CanExecute does not keep it.
            if (CanExecute() != CommandCanExecuteState.Executable || !TryGetSourceCoreDataObject(out var sourceCoreDataObject))
            {
                return CommandResult.Failure;
            }

            var businessCard = await _businessCardScannerService.ScanFromNewCaptureAsync();
            // A null card stops the command here, before any address is created.
            if (businessCard == null)
            {
                return CommandResult.Failure;
            }

            // The source object becomes the new address's direct ancestor, which links the two.
            await _businessCardAddressCreationService.CreateAddressAsync(businessCard,
                newAddressInitializationParametersConfigurator: builder => builder.SetDirectAncestor(_dataObjectRepository, sourceCoreDataObject));

            return CommandResult.Success;
        }

        /// <summary>
        /// Link search parameters take precedence when they carry a source object. If they are
        /// present but their SourceCoreDataObject is null, the lookup falls through to the
        /// execution context's own source object. The method returns false only when neither yields
        /// an object.
        /// </summary>
        private bool TryGetSourceCoreDataObject(out ICoreDataObject sourceCoreDataObject)
        {
            if (ExecutionContext.TryGetSourceObject<LinkSearchFormParameters>(out var linkSearchFormParameters) &&
                linkSearchFormParameters.SourceCoreDataObject != null)
            {
                sourceCoreDataObject = linkSearchFormParameters.SourceCoreDataObject;
                return true;
            }

            if (ExecutionContext.TryGetSourceObject(out sourceCoreDataObject))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when link search parameters are present and forbid creation. Without such
        /// parameters, the command is never hidden by this check.
        /// </summary>
        private bool IsHiddenOnLinkSearchForm()
        {
            return ExecutionContext.TryGetSourceObject<LinkSearchFormParameters>(out var linkSearchFormParameters) &&
                        !linkSearchFormParameters.AllowCreate;
        }
    }
}
