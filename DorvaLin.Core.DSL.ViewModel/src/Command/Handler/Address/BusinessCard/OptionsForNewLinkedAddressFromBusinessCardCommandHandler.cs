/*
 * Handles the command that offers ways to create a new linked address from a business card. It can
 * run only when the base check passes, the source form is absent or not in view mode, and the
 * source object is link-search parameters that allow creation and carry a source data object.
 * Running it checks again, closes the search form, builds one handler for each of the base's
 * command ids with the source object and link definition injected, shows them in a command-list
 * popup, and returns the popup's result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    [HandlerForCommandAttribute("smartdesign.address.new_linked_from_businesscard")]
    public class OptionsForNewLinkedAddressFromBusinessCardCommandHandler :
		OptionsForNewAddressFromBusinessCardCommandHandlerBase
	{
        /// <summary>
        /// Builds the per-option handlers that fill the popup.
        /// </summary>
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        /// <summary>
        /// Builds the popup that lists those handlers.
        /// </summary>
        private readonly ICommandListPopupFactory _commandListPopupFactory;

        public OptionsForNewLinkedAddressFromBusinessCardCommandHandler(
			Model.IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            ICommandListPopupFactory commandListPopupFactory)
			: base(objectTypeDefinitionRepository)
		{
            _commandHandlerFactory = commandHandlerFactory;
            _commandListPopupFactory = commandListPopupFactory;
        }

		protected override bool CanExecute(
			Model.Data.IObjectTypeDefinition addressObjectTypeDefinition)
        {
            if (!base.CanExecute(addressObjectTypeDefinition))
            {
                return false;
            }

			var sourceForm = ExecutionContext.SourceForm;

			// A missing source form counts as not in view mode, so the command can run without any
			// form.
			var sourceFormIsNotInViewMode = sourceForm == null ||
                sourceForm.Mode != Model.Form.FormState.View;

            if (sourceFormIsNotInViewMode &&
                ExecutionContext.TryGetSourceObject(
				out LinkSearchFormParameters searchFormSource) &&
				searchFormSource.AllowCreate)
            {
                // Creation is allowed, but the command stays unavailable without a source object
                // to link the new address to.
                return searchFormSource.SourceCoreDataObject != null;
            }

            return false;
        }

        public override async Task<Framework.Command.Result.CommandResult> ExecuteAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Execution repeats the availability check, so calling it directly when unavailable
            // yields Failure rather than a popup.
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                return Framework.Command.Result.CommandResult.Failure;
            }

            // The parameters are fetched again because CanExecute does not hand them over; the
            // null check keeps the handlers from being built without a source object.
            if (!ExecutionContext.TryGetSourceObject(
                out LinkSearchFormParameters linkSearchParameters) ||
                linkSearchParameters.SourceCoreDataObject == null)
            {
                return Framework.Command.Result.CommandResult.Failure;
            }

            // The search, if there is one, is closed with an OK result holding no object, before the
            // popup opens, so the popup is not shown over the search form.
            if (ExecutionContext.SourceForm != null)
            {
                await ExecutionContext.SourceForm.DismissAsync(
                    Framework.Form.ModalFormResult.CreateWithResultObject(
                        new Data.DataObjectResult(null),
                        Framework.Form.ModalFormResultType.Positive));
            }

            // CreateCommandHandlers is an iterator, so the factory calls run only when the popup
            // enumerates the sequence, not here.
            var commandHandlers =
                CreateCommandHandlers(
                    linkSearchParameters.SourceCoreDataObject,
                    linkSearchParameters.LinkDefinition);

            var popup = _commandListPopupFactory.Create(commandHandlers,
        DorvaLin.Core.Base.Resource.Strings.Strings.AddressCommandLabelNewFromBusinessCard);

            // The command's result is whatever the popup returns once it closes.
            return await Framework.Common.Threading.InteractableTaskExecutor
                .YieldAndAwaitAsync(popup.ShowAsync());
        }

        private IEnumerable<ICommandHandler> CreateCommandHandlers(
            Framework.Data.ICoreDataObject sourceCoreDataObject,
            Framework.Data.Linking.ICoreLinkDefinition linkDefinition)
        {
            foreach (var commandId in CommandIds)
            {
                // The override sets the source object and link definition on each option's
                // parameters, so every option links its new address to the same source.
                var commandHandler = _commandHandlerFactory.Create(
                    commandId,
                    ExecutionContext,
                    new CommandParametersOverride<NewAddressFromBusinessCardCommandParameters>(
                    (parameters) =>
                    {
                        parameters.SourceCoreDataObject = sourceCoreDataObject;
                        parameters.LinkDefinitionFromSource = linkDefinition;
                    }));

                // Ids the factory returns no handler for are skipped, so the popup lists only
                // options that could be created.
                if (commandHandler == null)
                {
                    continue;
                }

                yield return commandHandler;
            }
        }
    }
}
