/*
 * Creates a photo document linked to the object the command was started from, found either on a
 * link search form or as the execution context's source object. CanExecute requires that documents
 * can be created, a source exists, its type does not hide links to documents, the link search form
 * allows creation and the source form is not in edit mode. ExecuteAsync rechecks creation,
 * requires data-object editing to be available, loads the full source, dismisses the link search
 * form if it started the command, and runs the internal new-photo command with the source set as
 * the new document's direct ancestor.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    /// <summary>
    /// Both command ids resolve to this handler; unlike the product-usage and service-agreement
    /// handlers it derives directly from CommandHandler.
    /// </summary>
    [HandlerForCommand("dorvalin.internal.new_linked_photo")]
    [HandlerForCommand("smartdesign.document.mobile_new_linked_photo")]
    public class NewLinkedPhotoCommandHandler : CommandHandler
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IDialogManager _dialogManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        private LinkSearchFormController _linkSearchFormController;

        /// <summary>
        /// Created on first access from ExecutionContext as it is at that moment, then reused for
        /// the rest of the handler's life.
        /// </summary>
        private LinkSearchFormController LinkSearchFormController
        {
            get
            {
                return _linkSearchFormController
                     ?? (_linkSearchFormController = new LinkSearchFormController(ExecutionContext));
            }
        }

        public NewLinkedPhotoCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IDialogManager dialogManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _availabilitySet = availabilitySet;
            _dialogManager = dialogManager;
            _dataObjectRepository = dataObjectRepository;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // The short-circuit order matters: the source is looked up only once document creation
            // is allowed, and IsLinkToDocumentHidden runs only after a source was found. A null
            // source form passes the last check, since null differs from FormState.Edit.
            if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    ObjectTypeNames.Document,
                    out var objectTypeDefinition)
                && objectTypeDefinition.CanCreate
                && TryGetSourceCoreDataObject(out var sourceCoreDataObject)
                && !IsLinkToDocumentHidden(sourceCoreDataObject)
                && !LinkSearchFormController.IsCreationDisallowed()
                && ExecutionContext.SourceForm?.Mode != FormState.Edit)
            {
                return CommandCanExecuteState.Executable;
            }

            return CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    ObjectTypeNames.Document,
                    out var objectTypeDefinition)
                || !objectTypeDefinition.CanCreate)
            {
                return CommandResult.Failure;
            }

            // Availability is not part of CanExecute, so this is where execution stops without
            // editing access; the user sees the dialog and the result is Failure.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            // Null covers both a source that could not be found and a load error swallowed in
            // GetCompleteSourceCoreDataObjectAsync.
            var sourceCoreDataObject = await GetCompleteSourceCoreDataObjectAsync();
            if (sourceCoreDataObject == null)
            {
                return CommandResult.Failure;
            }

            // The source has already been read from the link search form at this point, before the
            // form is dismissed.
            if (LinkSearchFormController.IsExecutedFromLinkSearchForm())
            {
                await LinkSearchFormController.DismissLinkSearchFormAsync();
            }

            return await ExecuteNewPhotoCommandAsync(sourceCoreDataObject);
        }

        /// <summary>
        /// Prefers the link search form's source over the execution context's, the same order
        /// GetCompleteSourceCoreDataObjectAsync uses.
        /// </summary>
        private bool TryGetSourceCoreDataObject(out ICoreDataObject sourceCoreDataObject)
        {
            if (LinkSearchFormController.TryGetSourceDataObjectFromLinkSearchForm(out sourceCoreDataObject))
            {
                return true;
            }

            if (ExecutionContext.TryGetSourceObject<ICoreDataObject>(out sourceCoreDataObject))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing type definition or a missing hidden-link list counts as not hidden, because
        /// the null-conditional chain yields null and null == true is false.
        /// </summary>
        private bool IsLinkToDocumentHidden(ICoreDataObject sourceCoreDataObject)
        {
            return sourceCoreDataObject.ObjectTypeDefinition?.HiddenTargetLinks?.Contains(ObjectTypeNames.Document) == true;
        }

        /// <summary>
        /// Unlike the lookup in CanExecute, the context path asks for a complete-object accessor
        /// and loads the object through the repository.
        /// </summary>
        private async Task<ICoreDataObject> GetCompleteSourceCoreDataObjectAsync()
        {
            if (LinkSearchFormController.TryGetSourceDataObjectFromLinkSearchForm(
                    out var sourceCoreDataObject))
            {
                return sourceCoreDataObject;
            }

            if (ExecutionContext.TryGetSourceObject<ICompleteCoreDataObjectAccessor>(
                    out var sourceCompleteCoreDataObjectAccessor))
            {
                // Any exception from the load becomes null, so ExecuteAsync reports Failure rather
                // than throwing.
                try
                {
                    return await sourceCompleteCoreDataObjectAccessor.GetAsync(_dataObjectRepository);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return null;
        }

        private async Task<CommandResult> ExecuteNewPhotoCommandAsync(ICoreDataObject sourceCoreDataObject)
        {
            var initializationParametersBuilder =
                new DataObjectInitializationParametersBuilder(null)
                    .SetDirectAncestor(_dataObjectRepository, sourceCoreDataObject);

            // A link definition is applied only when the link search form supplies one; otherwise
            // none is set explicitly.
            if (TryGetLinkDefinitionFromLinkSearchForm(out var linkDefinition))
            {
                initializationParametersBuilder.SetLinkDefinitionFromDirectAncestor(linkDefinition);
            }

            // The internal new-photo command runs once with its parameters overridden, and its
            // result is returned unchanged as this command's result.
            return await _commandHandlerFactory.ExecuteOnceAsync<NewPhotoCommandParameters>(
                "dorvalin.internal.new_photo",
                ExecutionContext,
                new CommandParametersOverride<NewPhotoCommandParameters>(parameters =>
                {
                    // All pick modes are offered, and Build runs inside the override, after any
                    // link definition has been applied.
                    parameters.FilePickMode = FilePickMode.All;
                    parameters.InitializationParameters = initializationParametersBuilder.Build();
                }));
        }

        private bool TryGetLinkDefinitionFromLinkSearchForm(out ICoreLinkDefinition linkDefinition)
        {
            linkDefinition = LinkSearchFormController.GetLinkDefinitionFromLinkSearchForm();
            return linkDefinition != null;
        }
    }
}
