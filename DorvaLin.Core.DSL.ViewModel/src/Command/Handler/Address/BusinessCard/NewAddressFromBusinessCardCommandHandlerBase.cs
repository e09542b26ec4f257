/*
 * Base command handler that creates a new address data object from a business card, leaving where
 * the card comes from to subclasses. CanExecute allows the command only when the address object
 * type is defined and creatable, and ExecuteAsync checks this again before doing any work. It then
 * asks the subclass for a card through GetBusinessCardAsync and passes it to the address creation
 * service. The service gets ConfigureInitializationParameters as a callback, which copies the
 * source object and link definition from the command parameters. Cancellation propagates to the
 * caller, while any other exception shows a generic error dialog and yields Failure.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    public abstract class NewAddressFromBusinessCardCommandHandlerBase
        : CommandHandler<NewAddressFromBusinessCardCommandParameters>
    {
        /// <summary>
        /// Protected so subclasses can query object type definitions for their own checks.
        /// </summary>
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        private readonly IBusinessCardAddressCreationService _businessCardAddressCreationService;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;

        protected NewAddressFromBusinessCardCommandHandlerBase(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository)
        {
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _businessCardAddressCreationService = businessCardAddressCreationService;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Returns NotExecutable both when the address type definition is missing and when it
            // exists but does not allow creation.
            if (!ObjectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address,
                    out var addressObjectType)
                || !addressObjectType.CanCreate)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Sealed, so subclasses change the flow only through GetBusinessCardAsync,
        /// ConfigureInitializationParameters and a CanExecute override.
        /// </summary>
        sealed public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Calls the virtual CanExecute, so an override's extra checks, such as NFC reader
            // availability, also apply when the command runs without a prior check.
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                return CommandResult.Failure;
            }

            try
            {
                var businessCard = await GetBusinessCardAsync(cancellationToken);
                // A null card ends the command with Failure, and no dialog is shown here; any
                // message is the subclass's job.
                if (businessCard == null)
                {
                    return CommandResult.Failure;
                }

                // ConfigureInitializationParameters is passed as a method group, so Parameters is
                // read when the service invokes it, not here.
                var newAddress = await InteractableTaskExecutor.YieldAndAwaitAsync(
                    _businessCardAddressCreationService.CreateAddressAsync(
                        businessCard: businessCard,
                        referenceId: null,
                        initializationMethod: ConfigureInitializationParameters,
                        postProcess: false));

                // A null address from the service is reported as Failure and not as an error.
                return newAddress != null ? NewCommandResult.CreateSuccess(newAddress) : CommandResult.Failure;
            }
            catch (System.OperationCanceledException)
            {
                // Rethrown before the catch-all so that cancellation is never shown to the user as
                // an unknown error.
                throw;
            }
            catch
            {
                await DisplayErrorMessageAsync(Strings.ErrorMessageUnknownError);
                return CommandResult.Failure;
            }
        }

        /// <summary>
        /// Return null to stop the command with Failure; exceptions other than cancellation lead to
        /// the generic error dialog.
        /// </summary>
        protected abstract Task<BusinessCardDataObject> GetBusinessCardAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Each setting is applied only when present, and a null Parameters leaves the builder
        /// untouched; the link definition is set even when no ancestor was set.
        /// </summary>
        protected virtual void ConfigureInitializationParameters(DataObjectInitializationParametersBuilder builder)
        {
            if (Parameters?.SourceCoreDataObject != null)
            {
                builder.SetDirectAncestor(_dataObjectRepository, Parameters.SourceCoreDataObject);
            }

            if (Parameters?.LinkDefinitionFromSource != null)
            {
                builder.SetLinkDefinitionFromDirectAncestor(Parameters.LinkDefinitionFromSource);
            }
        }

        /// <summary>
        /// Every error dialog from this handler family shares the same error title and differs only
        /// in its message.
        /// </summary>
        protected async Task DisplayErrorMessageAsync(string message)
        {
            await _windowManager.ShowDialogAsync(DorvaLin.Core.Base.Resource.Strings.Strings.ErrorTitle, message);
        }
    }
}
