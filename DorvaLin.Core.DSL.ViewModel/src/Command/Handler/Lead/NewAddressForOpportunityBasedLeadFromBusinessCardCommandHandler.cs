/*
 * Creates a new address and then a lead opportunity attached to it, or starts a business card scan
 * when no initialization parameters are given. ExecuteAsync rechecks CanExecute and editing
 * availability, then branches. Without parameters it scans a card and hands the result to the
 * address creation service. With parameters it initializes and saves an address, then runs the
 * generic new command for an opportunity whose direct ancestor is that address and whose IS_LEAD
 * field is true. The scanner capture check runs as a CommandTask built in the constructor, so
 * CanExecute can answer Indeterminate until its result is known.
 */
using VelreRa.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Lead
{
    [HandlerForCommand(CommandID)]
    public class NewAddressForOpportunityBasedLeadFromBusinessCardCommandHandler : CommandHandler<NewCommandParameters>
    {
        public const string CommandID = @"custom.leaderfassung.new_address_for_leaderfassung_from_businesscard";

        private static readonly ILogger Logger = LogManager.Get<NewAddressForOpportunityBasedLeadFromBusinessCardCommandHandler>();

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IBusinessCardScannerService _businessCardScannerService;
        private readonly IBusinessCardAddressCreationService _businessCardAddressCreationService;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Holds the outcome of the scanner's CanCaptureAsync check for the lifetime of this
        /// handler instance.
        /// </summary>
        private readonly CommandTask<bool> _scanningAvailableTask;

        public NewAddressForOpportunityBasedLeadFromBusinessCardCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory, IAvailabilitySet availabilitySet, IBusinessCardScannerService businessCardScannerService, IBusinessCardAddressCreationService businessCardAddressCreationService, IWindowManager windowManager)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _dataObjectRepository = dataObjectRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _availabilitySet = availabilitySet;
            _businessCardScannerService = businessCardScannerService;
            _businessCardAddressCreationService = businessCardAddressCreationService;
            _windowManager = windowManager;
            // Wraps CanCaptureAsync so that CanExecute can poll its result through TryGetResult
            // instead of awaiting it.
            _scanningAvailableTask = new CommandTask<bool>(this, businessCardScannerService.CanCaptureAsync);
        }

        /// <summary>
        /// The synchronous checks come first, so a missing create right or an unavailable scanner
        /// gives NotExecutable at once. For example, if both types are creatable and the scanner is
        /// available but the capture check has not finished, the result is Indeterminate; once it
        /// finishes with false, the result is NotExecutable.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            if (!CanCreateObjectType(ObjectTypeNames.Opportunity) || !CanCreateObjectType(ObjectTypeNames.Address) || !_businessCardScannerService.IsAvailable)
                return CommandCanExecuteState.NotExecutable;
            if (!_scanningAvailableTask.TryGetResult(out bool scanningAvailable))
                return CommandCanExecuteState.Indeterminate;
            if (!scanningAvailable)
                return CommandCanExecuteState.NotExecutable;
            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // This is rechecked because execution can be requested directly, and an Indeterminate
            // state also counts as failure here.
            if (CanExecute() != CommandCanExecuteState.Executable)
                return CommandResult.Failure;
            // Only this check shows a dialog to the user; a failed CanExecute fails silently.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            // The presence of initialization parameters alone picks the path: scan the card, or
            // create the address and lead directly.
            if (!HasParameters())
                return await ScanBusinessCardAsync();

            ICoreDataObject addressCoreDataObject = await CreateNewAddressAsync(cancellationToken);
            if (addressCoreDataObject == null)
                return CommandResult.Failure;

            CommandResult newLeadCommandResult = await CreateNewLeadAsync(addressCoreDataObject, cancellationToken);
            // A null or non-success lead result is returned unchanged, and the address saved just
            // before stays saved.
            if (newLeadCommandResult == null || newLeadCommandResult.State != CommandResultState.Success)
                return newLeadCommandResult;

            // The success result carries the new address, not the opportunity.
            return NewCommandResult.CreateSuccess(addressCoreDataObject);
        }

        private async Task<CommandResult> ScanBusinessCardAsync()
        {
            // A null card ends the command as a failure and creates nothing.
            BusinessCardDataObject businessCardDataObject = await _businessCardScannerService.ScanFromNewCaptureAsync();
            if (businessCardDataObject == null)
                return CommandResult.Failure;
            // The return value of CreateAddressAsync is not inspected, so Success is reported once
            // it completes without throwing.
            await _businessCardAddressCreationService.CreateAddressAsync(businessCardDataObject, CommandID, null, true);
            return CommandResult.Success;
        }

        private async Task<ICoreDataObject> CreateNewAddressAsync(CancellationToken cancellationToken)
        {
            // When the Address type is unknown, the method returns null, and ExecuteAsync turns
            // that into a failure with no dialog.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType objectType))
                return null;
            
            // The repository takes a CancellationTokenSource rather than a token, so a new source
            // is made and cancelled through the caller's token.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            cancellationToken.Register(cancellationTokenSource.Cancel);
            try
            {
                ICoreDataObject coreDataObject = await CreateAddressCoreDataObject(objectType);
                // The object returned by the repository replaces the local instance and is the one
                // passed on as the lead's ancestor.
                coreDataObject = await _dataObjectRepository.UpdateAsync(coreDataObject, false, cancellationTokenSource);
                return coreDataObject;
            }
            catch (Exception e)
            {
                // The catch covers both initialization and saving; either failure is logged, shown
                // as a save error, and reported as null.
                Logger.Error("Failed to create address for lead", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
                return null;
            }
        }

        private async Task<ICoreDataObject> CreateAddressCoreDataObject(ObjectType objectType)
        {
            ICoreDataObject coreDataObject = _coreDataObjectFactory.CreateNewForEditing(objectType);
            // Initializers supplied in Parameters take precedence, and the contact initializers
            // are the fallback. On this path HasParameters has already been true, so Parameters is
            // non-null, but its Initializers may still be null.
            await (Parameters?.Initializers ?? CreateInitializers(coreDataObject.ObjectType)).InitializeDataObjectAsync(coreDataObject, Parameters?.InitializationParameters);
            return coreDataObject;
        }

        private IDataObjectInitializerCollection CreateInitializers(ObjectType objectType)
        {
            // Builds the initializers for the given type, keyed by this command definition's
            // InAppId.
            return _dataObjectInitializerFactory.CreateContactInitializers(objectType, Definition.InAppId);
        }

        private async Task<CommandResult> CreateNewLeadAsync(ICoreDataObject addressCoreDataObject, CancellationToken cancellationToken)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Opportunity, out ObjectType objectType))
                return CommandResult.Failure;
            // Links the saved address as the opportunity's direct ancestor and presets IS_LEAD to
            // true.
            IDataObjectInitializationParameters initializationParameters = new DataObjectInitializationParametersBuilder().SetDirectAncestor(_dataObjectRepository, addressCoreDataObject).SetFieldValue("IS_LEAD", true).Build();
            // Delegates the opportunity creation to the base new command in the same
            // ExecutionContext, overriding only the type to create and the initialization
            // parameters.
            CommandResult result = await _commandHandlerFactory.ExecuteOnceAsync("smartdesign.base.new", ExecutionContext, new CommandParametersOverride<NewCommandParameters>(parameters =>
            {
                parameters.ObjectTypeToCreate = objectType;
                parameters.InitializationParameters = initializationParameters;
            }), cancellationToken);
            return result;
        }

        private bool HasParameters()
        {
            // True only when Parameters is non-null and it carries InitializationParameters.
            return Parameters?.InitializationParameters != null;
        }
        
        private bool CanCreateObjectType(ObjectTypeName objectTypeName)
        {
            // Both conditions must hold: a definition must exist for the name, and that definition
            // must allow creation.
            return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out IObjectTypeDefinition objectTypeDefinition) && objectTypeDefinition.CanCreate;
        }
    }
}
