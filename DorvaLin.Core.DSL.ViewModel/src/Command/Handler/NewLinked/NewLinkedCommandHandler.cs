/*
 * Creates a new record linked to a source record by handing the actual creation to a separate
 * "new" command handler that it gets from the command handler factory. CanExecute chains several
 * checks: a target object type that can be created, a source record from the link search form or
 * the execution context, creation allowed by that form, agreeing link definitions, a source form
 * that is not in edit mode, and an executable delegated new handler. ExecuteAsync runs those
 * checks again, loads the complete source record, closes the link search form and picks a link
 * definition. It then builds initialization parameters with the source record as direct ancestor
 * and runs a one-off new handler with overridden parameters, unloading it afterwards. A second new
 * handler is cached for CanExecute, and its CanExecuteChanged is forwarded; Unload releases it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using Models = DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    /// <summary>
    /// Every one of these command ids runs this same flow, with the target type, link attribute,
    /// roles and new command id taken from NewLinkedCommandParameters.
    /// </summary>
    [HandlerForCommand("smartdesign.base.new_linked")]
    [HandlerForCommand("smartdesign.appointment.linkToNewAppointment")]
    [HandlerForCommand("smartdesign.appointment.new_linked")]
    [HandlerForCommand("smartdesign.event.new_linked")]
    [HandlerForCommand("smartdesign.lead.new_linked")]
    [HandlerForCommand("smartdesign.opportunity.menuitem_new_linked_opportunity")]
    [HandlerForCommand("smartdesign.opportunity.new_linked")]
    [HandlerForCommand("smartdesign.phonecall.menuitem_new_linked_phone_call")]
    [HandlerForCommand("smartdesign.phonecall.new_linked")]
    [HandlerForCommand("smartdesign.project.new_linked")]
    [HandlerForCommand("smartdesign.receipts.new_linked")]
    [HandlerForCommand("smartdesign.task.menuitem_create_and_link_process")]
    [HandlerForCommand("smartdesign.task.new_linked")]
    [HandlerForCommand("smartdesign.task.new_linked_task")]
    [HandlerForCommand("smartdesign.todo.menuitem_create_and_link_todo")]
    [HandlerForCommand("smartdesign.todo.new_linked")]
    [HandlerForCommand("smartdesign.todo.new_linked_todo")]
    [HandlerForCommand("smartdesignx.lead.new_linked")]
    [HandlerForCommand("tortavel.itdtime.new_linked_time_record")]
    [HandlerForCommand("tortavel.itdtime.new_primary_linked_time_record")]
    public class NewLinkedCommandHandler : CommandHandler<NewLinkedCommandParameters>
    {
        #region Fields

        private readonly Models.IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        /// <summary>
        /// Stays null until first read through the LinkSearchFormController property, which builds
        /// it from ExecutionContext.
        /// </summary>
        private LinkSearchFormController _linkSearchFormController;
        /// <summary>
        /// Cached new handler, used only for CanExecute and for resolving the object type; it is
        /// rebuilt when a different object type is asked for, and its CanExecuteChanged is
        /// re-raised by this handler.
        /// </summary>
        private ICommandHandler _parameterNewCommandHandler;
        
        #endregion

        #region Properties
        
        private LinkSearchFormController LinkSearchFormController => _linkSearchFormController ?? (_linkSearchFormController = new LinkSearchFormController(ExecutionContext));
        
        #endregion
        
        #region Initialization

        public NewLinkedCommandHandler(Models.IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _availabilitySet = availabilitySet;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _commandHandlerFactory = commandHandlerFactory;
        }

        #endregion

        #region Instance methods
        
        #region CommandHandler
        
        /// <inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            // The checks run left to right and stop at the first failure, so CanExecuteNewCommand,
            // which may create and cache a handler, runs last. For example, with a source form in
            // FormState.Edit the result is NotExecutable even when every other check passes.
            if (TryGetTargetObjectType(out ObjectType objectType) &&
                _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out Models.Data.IObjectTypeDefinition objectTypeDefinition) &&
                objectTypeDefinition.CanCreate &&
                //The method is only "NEW LINKED", if the context is a record. (Since we need something to link from).
                TryGetSourceCoreDataObject(out ICoreDataObject sourceCoreDataObject) &&
                !LinkSearchFormController.IsCreationDisallowed() && 
                LinkDefinitionsFromParametersAndLinkSearchFormMatch(sourceCoreDataObject, objectType) &&
                ExecutionContext.SourceForm?.Mode != FormState.Edit && 
                CanExecuteNewCommand(objectType))
            {
                return CommandCanExecuteState.Executable;
            }

            return CommandCanExecuteState.NotExecutable;
        }
        
        /// <inheritdoc />
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The checks are repeated because state may have changed since CanExecute was last
            // queried; failure is reported as CommandResult.Failure, not thrown.
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                return CommandResult.Failure;
            }
            
            // CanExecute has already resolved the type; calling again is what yields the value for
            // use below.
            if (!TryGetTargetObjectType(out ObjectType targetObjectType))
            {
                return CommandResult.Failure;
            }
            
            //The method is only "NEW LINKED", if the context is a record. (Since we need something to link from).
            ICoreDataObject sourceCoreDataObject = await GetCompleteSourceCoreDataObjectAsync();
            // Null when neither the link search form nor the execution context gives a source, or
            // when loading the complete record threw.
            if (sourceCoreDataObject == null)
            {
                return CommandResult.Failure;
            }

            // When editing is unavailable, an error dialog is shown and nothing is created.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                _windowManager.ShowDialog(Base.Resource.Strings.Strings.ErrorTitle, Base.Resource.Strings.Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }
            
            // The dismissal is awaited, so the form is closed before the new handler runs.
            if (LinkSearchFormController.IsExecutedFromLinkSearchForm())
            {
                await LinkSearchFormController.DismissLinkSearchFormAsync();
            }

            // A definition derived from the parameters takes precedence over the one from the link
            // search form.
            ICoreLinkDefinition linkDefinition = ResolveLinkDefinition(sourceCoreDataObject, targetObjectType);
            
            IDataObjectInitializerCollection initializers = CreateCustomInitializers(targetObjectType);
            IDataObjectInitializationParameters initializationParameters = CreateInitializationParameters(sourceCoreDataObject, linkDefinition, targetObjectType);

            // This is a one-off handler, separate from the cached one. Its override keeps an
            // ObjectTypeToCreate already set by the new command's own parameters and fills in the
            // target type only when it is null; NavigateToRecordAfterCreation is false when there
            // are no parameters, and the initializers and initialization parameters are always
            // replaced.
            ICommandHandler newCommandHandler = CreateNewCommandHandler(new CommandParametersOverride<NewCommandParameters>(newCommandParameters =>
            {
                if (newCommandParameters.ObjectTypeToCreate == null)
                {
                    newCommandParameters.ObjectTypeToCreate = targetObjectType;
                }
                
                newCommandParameters.NavigateToRecordAfterCreation = Parameters?.NavigateToRecordAfterCreation ?? false;
                
                newCommandParameters.Initializers = initializers;
                newCommandParameters.InitializationParameters = initializationParameters;
            }));
            // A null handler, for example from an empty command id, gives Failure. The finally
            // block unloads the one-off handler even when execution throws or is cancelled.
            try
            {
                return newCommandHandler != null ?
                    await newCommandHandler.ExecuteAsync(cancellationToken) :
                    CommandResult.Failure;
            }
            finally
            {
                newCommandHandler?.Unload();
            }
        }

        #endregion

        #region General

        /// <summary>
        /// Synchronous lookup for CanExecute: the link search form is asked first, then the
        /// execution context; the complete record is not loaded here.
        /// </summary>
        private bool TryGetSourceCoreDataObject(out ICoreDataObject sourceCoreDataObject)
        {
            if (LinkSearchFormController.TryGetSourceDataObjectFromLinkSearchForm(out sourceCoreDataObject))
            {
                return true;
            }
            
            if (ExecutionContext.TryGetSourceObject(out sourceCoreDataObject))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asynchronous lookup for ExecuteAsync. A source from the link search form is returned as
        /// it is; otherwise the context's accessor loads the complete record from the repository.
        /// Any exception is swallowed, so the caller sees null and returns Failure.
        /// </summary>
        private async Task<ICoreDataObject> GetCompleteSourceCoreDataObjectAsync()
        {
            if (LinkSearchFormController.TryGetSourceDataObjectFromLinkSearchForm(out ICoreDataObject sourceDataObject))
            {
                return sourceDataObject;
            }
            
            //The method is only "NEW LINKED", if the context is a record. (Since we need something to link from).
            if (ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor completeCoreDataObjectAccessor))
            {
                try
                {
                    return await completeCoreDataObjectAccessor.GetAsync(_dataObjectRepository);
                }
                catch (Exception)
                {
                    //ignore, simply return null then
                }
            }

            return null;
        }
        
        #endregion
        
        #region ObjectType
        
        /// <summary>
        /// A type given explicitly in the parameters wins; otherwise ResolveObjectTypeToCreate
        /// decides. The result is false only when both give null.
        /// </summary>
        private bool TryGetTargetObjectType(out ObjectType objectType)
        {
            objectType = Parameters?.ObjectTypeToCreate;
            if (objectType == null)
            {
                objectType = ResolveObjectTypeToCreate();
            }
            
            return objectType != null;
        }

        /// <summary>
        /// The type from the link search form (null without one) is passed to the cached new
        /// handler, and any ObjectTypeToCreate fixed in that handler's parameters overrides it. For
        /// example, if the form gives type A and the new command's parameters fix type B, the
        /// result is B.
        /// </summary>
        protected virtual ObjectType ResolveObjectTypeToCreate()
        {
            if (!LinkSearchFormController.TryGetTargetObjectTypeFromLinkSearchForm(out ObjectType targetObjectType))
            {
                targetObjectType = default(ObjectType);
            }
            
            if (GetParameterNewCommandHandler(targetObjectType) is CommandHandler<NewCommandParameters> newCommandHandler)
            {
                if (newCommandHandler.Parameters?.ObjectTypeToCreate != null)
                {
                    return newCommandHandler.Parameters.ObjectTypeToCreate;
                }
            }

            return targetObjectType;
        }
        
        #endregion
        
        #region LinkDefinition
        
        /// <summary>
        /// The result is false only when both sources give a definition and the two differ when
        /// compared with ==; a missing definition on either side counts as a match.
        /// </summary>
        private bool LinkDefinitionsFromParametersAndLinkSearchFormMatch(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            if (!(LinkSearchFormController.GetLinkDefinitionFromLinkSearchForm() is ICoreLinkDefinition linkSearchFormLinkDefinition))
            {
                return true;
            }

            if (!(GetLinkDefinitionFromParameters(sourceCoreDataObject, targetObjectType) is ICoreLinkDefinition parameterLinkDefinition))
            {
                return true;
            }
            
            return linkSearchFormLinkDefinition == parameterLinkDefinition;
        }

        /// <summary>
        /// Falls back to the link search form's definition only when the parameters give none.
        /// </summary>
        protected virtual ICoreLinkDefinition ResolveLinkDefinition(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType) =>
            GetLinkDefinitionFromParameters(sourceCoreDataObject, targetObjectType) ??
            LinkSearchFormController.GetLinkDefinitionFromLinkSearchForm();

        /// <summary>
        /// Null when no LinkAttribute is set. Otherwise the attribute and roles are resolved
        /// through LinkToCommandHandler, and when that fails the source record's general link
        /// definition is used.
        /// </summary>
        private ICoreLinkDefinition GetLinkDefinitionFromParameters(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            var parameters = Parameters;
            if (string.IsNullOrEmpty(parameters?.LinkAttribute))
            {
                return null;
            }

            if (LinkTo.LinkToCommandHandler.TryResolveLinkDefinition(
                sourceCoreDataObject, 
                targetObjectType, 
                parameters.LinkAttribute, 
                parameters.SourceRole,
                parameters.TargetRole,
                out var linkDefinition))
            {
                return linkDefinition;
            }

            return sourceCoreDataObject.Links.GeneralLinkDefinition;
        }
        
        #endregion

        #region NewCommand
        
        /// <summary>
        /// Used only when Parameters.NewCommandId is empty; see CreateNewCommandHandler.
        /// </summary>
        protected virtual string NewCommandId => "smartdesign.base.new";
        
        /// <summary>
        /// False also when no handler could be created, for example because the resolved command id
        /// is empty.
        /// </summary>
        private bool CanExecuteNewCommand(ObjectType objectType)
        {
            var parameterNewCommandHandler = GetParameterNewCommandHandler(objectType);
            if (parameterNewCommandHandler == null)
            {
                return false;
            }

            return parameterNewCommandHandler.CanExecute() == CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// The cached handler is reused when objectType is null or equals its ObjectTypeToCreate.
        /// Otherwise it is unsubscribed, unloaded and replaced, and the override on the replacement
        /// fills in objectType only when the command's own parameters leave it null. For example, a
        /// handler cached for A and then asked for B is unloaded and rebuilt for B.
        /// </summary>
        private ICommandHandler GetParameterNewCommandHandler(ObjectType objectType)
        {
            if (_parameterNewCommandHandler != null)
            {
                if (objectType == null)
                {
                    return _parameterNewCommandHandler;
                }
                
                if (_parameterNewCommandHandler is CommandHandler<NewCommandParameters> newCommandHandler &&
                    newCommandHandler.Parameters?.ObjectTypeToCreate == objectType)
                {
                    return _parameterNewCommandHandler;
                }
            }

            UnloadParameterNewCommandHandler();
            
            _parameterNewCommandHandler = CreateNewCommandHandler(new CommandParametersOverride<NewCommandParameters>(newCommandParameters =>
            {
                if (newCommandParameters.ObjectTypeToCreate == null)
                {
                    newCommandParameters.ObjectTypeToCreate = objectType;
                }
            }));
            if (_parameterNewCommandHandler != null)
            {
                _parameterNewCommandHandler.CanExecuteChanged += OnParameterNewCommandCanExecuteChanged;
            }
            
            return _parameterNewCommandHandler;
        }

        /// <summary>
        /// The handler is unsubscribed before Unload so no later event reaches this handler, and
        /// the field is cleared so the next request builds a new one.
        /// </summary>
        private void UnloadParameterNewCommandHandler()
        {
            if (_parameterNewCommandHandler == null)
            {
                return;
            }

            _parameterNewCommandHandler.CanExecuteChanged -= OnParameterNewCommandCanExecuteChanged;
            _parameterNewCommandHandler.Unload();
            _parameterNewCommandHandler = null;
        }

        /// <summary>
        /// Re-raising the event makes listeners query this handler's CanExecute again whenever the
        /// delegated one changes.
        /// </summary>
        private void OnParameterNewCommandCanExecuteChanged(object sender, EventArgs eventArgs) =>
            OnCanExecuteChanged();

        /// <summary>
        /// A non-empty Parameters.NewCommandId replaces the NewCommandId property; if both are
        /// empty, null is returned, and callers treat that as not executable.
        /// </summary>
        private ICommandHandler CreateNewCommandHandler(CommandParametersOverride<NewCommandParameters> commandParametersOverride)
        {
            string newCommandId = NewCommandId;
            if (!string.IsNullOrEmpty(Parameters?.NewCommandId))
            {
                newCommandId = Parameters.NewCommandId;
            }
            if (string.IsNullOrEmpty(newCommandId))
            {
                return null;
            }
            
            return _commandHandlerFactory.Create(newCommandId, ExecutionContext, commandParametersOverride);
        }
        
        #endregion

        #region InitializationParameters
        
        /// <summary>
        /// The source record becomes the direct ancestor, the chosen link definition is attached,
        /// and the subclass hook runs before Build.
        /// </summary>
        private IDataObjectInitializationParameters CreateInitializationParameters(ICoreDataObject sourceCoreDataObject, ICoreLinkDefinition linkDefinition, ObjectType targetObjectType)
        {
            DataObjectInitializationParametersBuilder parametersBuilder = new DataObjectInitializationParametersBuilder(null)
                .SetDirectAncestor(_dataObjectRepository, sourceCoreDataObject)
                .SetLinkDefinitionFromDirectAncestor(linkDefinition);

            AddAdditionalInitializationParameters(parametersBuilder, targetObjectType);
            
            return parametersBuilder.Build();
        }

        /// <summary>
        /// Anything set on the builder here ends up in the parameters, because Build is called
        /// after this hook.
        /// </summary>
        protected virtual void AddAdditionalInitializationParameters(DataObjectInitializationParametersBuilder parametersBuilder, ObjectType targetObjectType)
        {
            //do nothing by default
        }
        
        #endregion

        #region Initializers
        
        /// <summary>
        /// The returned collection, null by default, is assigned to the new command's Initializers
        /// unchanged.
        /// </summary>
        protected virtual IDataObjectInitializerCollection CreateCustomInitializers(ObjectType targetObjectType) => null;

        #endregion

        #region CommandHandler
        
        /// <inheritdoc />
        public override void Unload()
        {
            // Releases the cached handler and its event subscription; the one-off handler from
            // ExecuteAsync is unloaded there.
            UnloadParameterNewCommandHandler();

            base.Unload();
        }
        
        #endregion
        
        #endregion
    }
}
