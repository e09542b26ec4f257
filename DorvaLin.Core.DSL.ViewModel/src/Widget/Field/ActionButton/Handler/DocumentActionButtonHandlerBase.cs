/*
 * Base for buttons beside a Document link field that create a document by running a configured
 * command and link it into the field. CanHandleField decides where the button appears.
 * CreateActionButton takes the context's primary data object and hands it to the nested view
 * model, together with the subclass's icon, command id and parameter-override factory. On click
 * the view model calls the subclass's CreateCommandParametersOverrideAsync; the shown subclasses
 * build their initialization parameters with CreateInitializationParametersAsync. The command then
 * runs, and when nested creation is off, a successful NewCommandResult's object is linked into the
 * field afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler {
    public abstract class DocumentActionButtonHandlerBase : FieldActionButtonHandlerBase, IFieldDefinitionBasedActionButtonHandler {
        private readonly IFeatureSet _featureSet;
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// Id of the command run on click; CanHandleField also requires that it is registered.
        /// </summary>
        protected abstract string CommandId { get; }
        protected abstract string IconId { get; }

        /// <summary>
        /// Called at click time with the ancestor captured at button creation and the field's link
        /// definition; the returned override adjusts the command's parameters before execution.
        /// </summary>
        protected abstract Task<CommandParametersOverride<CommandParameters>> CreateCommandParametersOverrideAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor);

        protected DocumentActionButtonHandlerBase(IFeatureSet featureSet, ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory, ISpecialHierarchyProvider specialHierarchyProvider, IDataObjectRepository dataObjectRepository) {
            this._featureSet = featureSet;
            this._commandDefinitionRepository = commandDefinitionRepository;
            this._commandHandlerFactory = commandHandlerFactory;
            this._specialHierarchyProvider = specialHierarchyProvider;
            this._dataObjectRepository = dataObjectRepository;
        }

        /// <summary>
        /// All five conditions must hold: a link field targeting Document, not a lead business-card
        /// field, the subclass's command registered, and document upload available.
        /// </summary>
        public bool CanHandleField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition) {
            return fieldDefinition.FieldType == FieldType.Link &&
                   fieldDefinition.TargetObjectType.Name == LorleRix.DomainEntity.ObjectTypeNames.Document &&
                   !DocumentBusinessCardPhotoActionButtonHandler.IsBusinessCardField(objectTypeDefinition.ObjectType, fieldDefinition) && // this is handled by a separate FieldActionHandler
                   _commandDefinitionRepository.CommandExists(CommandId) &&
                   _featureSet.DocumentUpload.IsAvailable;
        }

        public sealed override FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition,
            IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, DorvaLin.Core.Framework.Context.IContext context) {
            // Stays null when the context has no primary item carrying a data object;
            // CreateInitializationParametersAsync then returns null, and the subclasses assign
            // that null as initialization parameters.
            ICoreDataObject coreDataObject = null;
            if (context.TryGetPrimary(out DorvaLin.Core.Framework.Context.Item.IContextItemWithDataObject dataObjectContextItem)) {
                coreDataObject = dataObjectContextItem.DataObject;
            }
            // The method group converts to the private delegate, so the subclass's override
            // factory is invoked per click, not when the button is created.
            return new DocumentActionButtonViewModel(_commandHandlerFactory, _featureSet, IconId, CommandId, coreDataObject, CreateCommandParametersOverrideAsync);
        }

        /// <summary>
        /// Returns null without an ancestor. Otherwise it sets the ancestor, adds the link
        /// definition under nested creation, and adds the parent in the implicit hierarchy when one
        /// resolves.
        /// </summary>
        protected async Task<IDataObjectInitializationParameters> CreateInitializationParametersAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor) {
            if (ancestorCoreDataObject == null) {
                return null;
            }

            DataObjectInitializationParametersBuilder initializationParametersBuilder = new DataObjectInitializationParametersBuilder();
            initializationParametersBuilder.SetDirectAncestor(_dataObjectRepository, ancestorCoreDataObject);
            // The link definition is recorded only under nested creation; without it the view
            // model links the created record itself after a successful command.
            if (_featureSet.NestedCreation.IsAvailable) {
                if (linkDefinitionFromAncestor != null) {
                    initializationParametersBuilder.SetLinkDefinitionFromDirectAncestor(linkDefinitionFromAncestor);
                }
            }

            // A missing hierarchy id, hierarchy, parent or lookup result just leaves the parent
            // out of the built parameters.
            string implicitHierarchyId = _specialHierarchyProvider.ImplicitHierarchyId;
            ICoreDataObject parentDataObject = await GetDirectParentAsync(implicitHierarchyId, ancestorCoreDataObject);
            if (parentDataObject != null) {
                initializationParametersBuilder.SetParent(implicitHierarchyId, parentDataObject);
            }

            return initializationParametersBuilder.Build();
        }

        /// <summary>
        /// Resolves the last entry of the ancestor's parent list in the given hierarchy, e.g.
        /// parents [A, B] give B's data object. It returns null for an empty id, a hierarchy the
        /// ancestor lacks, a null or empty parent list, or a repository exception.
        /// </summary>
        private async Task<ICoreDataObject> GetDirectParentAsync(string hierarchyId, ICoreDataObject ancestorCoreDataObject) {
            if (string.IsNullOrEmpty(hierarchyId) || !ancestorCoreDataObject.Hierarchies.TryGetHierarchy(hierarchyId, out ICoreHierarchy hierarchy)) {
                return null;
            }

            ICoreHierarchicalParents parents = await hierarchy.GetParentsAsync();
            ICoreHierarchicalParent lastParent = parents?.LastOrDefault();
            if (lastParent == null) {
                return null;
            }

            // Any exception from the lookup is swallowed, so an unloadable parent only drops the
            // parent from the parameters instead of failing the click.
            try {
                return await _dataObjectRepository.GetAsync(lastParent.ObjectType, lastParent.Guid);
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Same signature as CreateCommandParametersOverrideAsync, so the handler can pass that
        /// method straight to the view model.
        /// </summary>
        private delegate Task<CommandParametersOverride<CommandParameters>> CommandParametersOverrideFactory(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor);

        private class DocumentActionButtonViewModel : LinkFieldActionButtonViewModelBase {
            private readonly ICommandHandlerFactory _commandHandlerFactory;
            private readonly IFeatureSet _featureSet;
            private readonly string _commandId;
            /// <summary>
            /// Primary data object of the context at button creation; may be null.
            /// </summary>
            private readonly ICoreDataObject _ancestorCoreDataObject;
            
            private readonly CommandParametersOverrideFactory _commandParametersOverrideFactory;

            public DocumentActionButtonViewModel(ICommandHandlerFactory commandHandlerFactory, IFeatureSet featureSet, string icon, string commandId, ICoreDataObject ancestorCoreDataObject, CommandParametersOverrideFactory commandParametersOverrideFactory) : base(icon) {
                this._commandHandlerFactory = commandHandlerFactory;
                this._featureSet = featureSet;
                this._commandId = commandId;
                this._ancestorCoreDataObject = ancestorCoreDataObject;
                this._commandParametersOverrideFactory = commandParametersOverrideFactory;

                this.ExecuteCommand = new AsyncCommand(async () => await UploadFileAsync());
            }

            private async Task UploadFileAsync() {
                // Does nothing unless OnFieldAttached found an ILinkValue on the attached field.
                if (!IsValidLinkField) {
                    return;
                }

                CommandParametersOverride<CommandParameters> commandParametersOverride = await _commandParametersOverrideFactory(_ancestorCoreDataObject, LinkDefinition);
                // Runs with an empty execution context; all per-click input reaches the command
                // through the override.
                CommandResult commandResult = await _commandHandlerFactory.ExecuteOnceAsync(_commandId, EmptyCommandExecutionContext.Default, commandParametersOverride);
                // With nested creation on, the link definition already went into the
                // initialization parameters, so the field is set here only when that feature is
                // off, the command succeeded and it returned a non-null object.
                if (!_featureSet.NestedCreation.IsAvailable && commandResult.State == CommandResultState.Success) {
                    if (commandResult is NewCommandResult newPhotoCommandResult && newPhotoCommandResult.CoreDataObject != null) {
                        await SetLinkAsync(newPhotoCommandResult.CoreDataObject);
                    }
                }
            }
        }
    }
}
