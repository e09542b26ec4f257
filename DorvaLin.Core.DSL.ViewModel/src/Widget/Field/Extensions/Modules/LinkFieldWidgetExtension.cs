/*
 * Adds document-creating buttons to a link field whose target type is the document type. The
 * constructor picks the buttons: for a business-card field it only prepares a factory, because
 * that button needs the record and is added in OnFieldAttached; otherwise it adds an upload and a
 * photo button for each command that exists. OnFieldAttached and OnFieldDetached keep the current
 * record in _ancestorCoreDataObject, which a button reads when clicked. The click builds
 * initialization parameters from that record, wraps them in a parameters override, runs the
 * command once and, without nested creation, links the created document.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Extensions.Modules
{
    /// <summary>
    /// Adds the document buttons to a link field that points to a document: upload a file and take
    /// a photo, each creating a new document that the field is then linked to (the extension form
    /// of DocumentUploadFileActionButtonHandler and DocumentTakePhotoActionButtonHandler). The record
    /// the field is attached to is the new document's ancestor. A lead's business-card field gets the
    /// business-card photo button of DocumentBusinessCardPhotoActionButtonHandler instead.
    /// </summary>
    public class LinkFieldWidgetExtension : IFieldWidgetExtension
    {
        private const string NEW_ARCHIVE_DOCUMENT_COMMAND_ID = "smartdesign.document.new_archive_document";
        private const string NEW_PHOTO_COMMAND_ID = "dorvalin.internal.new_photo";

        private readonly IFeatureSet _featureSet;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// Set while a record is attached and null otherwise, so a click after detaching builds no
        /// initialization parameters.
        /// </summary>
        private ICoreDataObject _ancestorCoreDataObject;
        private IExtensibleFieldViewModel _fieldViewModel;
        /// <summary>
        /// Non-null only between construction and the first attach of a business-card field that
        /// the handler accepts.
        /// </summary>
        private Func<ICoreDataObject, FieldActionButtonViewModel> _createBusinessCardPhotoButton;

        /// <summary>
        /// Both conditions must hold: the field is a link and its target object type is the
        /// document type; the owning object type is not checked.
        /// </summary>
        public static bool SupportsField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition) =>
            fieldDefinition.FieldType == FieldType.Link &&
            fieldDefinition.TargetObjectType.Name == ObjectTypeNames.Document;

        public LinkFieldWidgetExtension(IFeatureSet featureSet, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory,
                                        ISpecialHierarchyProvider specialHierarchyProvider, IDataObjectRepository dataObjectRepository, IStorageItemRepository storageItemRepository,
                                        IBusinessCardCaptureService businessCardCaptureService, IDialogManager dialogManager, FieldWidgetExtensionParameters parameters)
        {
            _featureSet = featureSet;
            _commandHandlerFactory = commandHandlerFactory;
            _specialHierarchyProvider = specialHierarchyProvider;
            _dataObjectRepository = dataObjectRepository;

            // A business-card field is left to the business-card handler (as DocumentActionButtonHandlerBase does); its
            // button needs the record, so it is added when the field is attached.
            if (DocumentBusinessCardPhotoActionButtonHandler.IsBusinessCardField(parameters.DefaultObjectTypeDefinition.ObjectType, parameters.DefaultFieldDefinition))
            {
                // A business-card field the handler rejects gets no buttons at all, since the
                // return below also skips the upload and photo buttons.
                if (IOC.Construct<DocumentBusinessCardPhotoActionButtonHandler>().CanHandleField(parameters.DefaultObjectTypeDefinition, parameters.DefaultFieldDefinition))
                {
                    _fieldViewModel = parameters.FieldViewModel;
                    _createBusinessCardPhotoButton = coreDataObject => new DocumentBusinessCardPhotoActionButtonHandler.DocumentBusinessCardPhotoActionButton(storageItemRepository,
                        businessCardCaptureService, dialogManager, commandHandlerFactory, dataObjectRepository, featureSet, coreDataObject);
                }
                return;
            }

            // As with the document action buttons, a button needs document upload and its command.
            if (!featureSet.DocumentUpload.IsAvailable)
            {
                return;
            }

            // Each button is added independently, so a field can end up with zero, one or two
            // document buttons depending on which commands exist.
            if (commandDefinitionRepository.CommandExists(NEW_ARCHIVE_DOCUMENT_COMMAND_ID))
            {
                parameters.FieldViewModel.AddActionButton(new DocumentLinkButtonViewModel(this, "fieldaction_upload_file", NEW_ARCHIVE_DOCUMENT_COMMAND_ID, CreateUploadFileParametersOverrideAsync));
            }

            if (commandDefinitionRepository.CommandExists(NEW_PHOTO_COMMAND_ID))
            {
                parameters.FieldViewModel.AddActionButton(new DocumentLinkButtonViewModel(this, "fieldaction_take_photo", NEW_PHOTO_COMMAND_ID, CreateTakePhotoParametersOverrideAsync));
            }
        }

        public void OnFieldAttached(ICoreDataObject coreDataObject)
        {
            _ancestorCoreDataObject = coreDataObject;
            // Clearing the factory after use means a second attach does not add another
            // business-card button, while the record reference is still updated on every attach.
            if (_createBusinessCardPhotoButton != null)
            {
                _fieldViewModel.AddActionButton(_createBusinessCardPhotoButton(coreDataObject));
                _createBusinessCardPhotoButton = null;
            }
        }

        public void OnFieldDetached()
        {
            _ancestorCoreDataObject = null;
        }

        /// <summary>
        /// Runs at click time with the record then attached; the returned override only touches
        /// parameters of the new-command type and leaves any other parameter type unchanged.
        /// </summary>
        private async Task<CommandParametersOverride<CommandParameters>> CreateUploadFileParametersOverrideAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor)
        {
            IDataObjectInitializationParameters initializationParameters = await CreateInitializationParametersAsync(ancestorCoreDataObject, linkDefinitionFromAncestor);
            return new CommandParametersOverride<CommandParameters>(parameters =>
            {
                if (!(parameters is NewCommandParameters newCommandParameters))
                {
                    return;
                }

                // The created document is not opened afterwards.
                newCommandParameters.NavigateToRecordAfterCreation = false;
                newCommandParameters.InitializationParameters = initializationParameters;
            });
        }

        /// <summary>
        /// Same as the upload override, except that it matches the photo parameters and sets the
        /// pick mode to the camera, so the photo command takes a new picture instead of choosing a
        /// file.
        /// </summary>
        private async Task<CommandParametersOverride<CommandParameters>> CreateTakePhotoParametersOverrideAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor)
        {
            IDataObjectInitializationParameters initializationParameters = await CreateInitializationParametersAsync(ancestorCoreDataObject, linkDefinitionFromAncestor);
            return new CommandParametersOverride<CommandParameters>(parameters =>
            {
                if (!(parameters is NewPhotoCommandParameters newPhotoCommandParameters))
                {
                    return;
                }

                newPhotoCommandParameters.FilePickMode = FilePickMode.PhotoFromCamera;
                newPhotoCommandParameters.InitializationParameters = initializationParameters;
                newPhotoCommandParameters.NavigateToRecordAfterCreation = false;
            });
        }

        /// <summary>
        /// Null without an ancestor, so the command runs with its default initialization; else the
        /// ancestor (with the link definition under nested creation) and the ancestor's direct
        /// parent in the implicit hierarchy, as DocumentActionButtonHandlerBase builds them.
        /// </summary>
        private async Task<IDataObjectInitializationParameters> CreateInitializationParametersAsync(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor)
        {
            if (ancestorCoreDataObject == null)
            {
                return null;
            }

            DataObjectInitializationParametersBuilder initializationParametersBuilder = new DataObjectInitializationParametersBuilder();
            // The record is always the direct ancestor; the link definition is added only under
            // nested creation, where it creates the link itself.
            initializationParametersBuilder.SetDirectAncestor(_dataObjectRepository, ancestorCoreDataObject);
            if (_featureSet.NestedCreation.IsAvailable && linkDefinitionFromAncestor != null)
            {
                initializationParametersBuilder.SetLinkDefinitionFromDirectAncestor(linkDefinitionFromAncestor);
            }

            string implicitHierarchyId = _specialHierarchyProvider.ImplicitHierarchyId;
            // The implicit hierarchy id is read once and used both to find the parent and to
            // register it, so the two always refer to the same hierarchy.
            ICoreDataObject parentDataObject = await GetDirectParentAsync(implicitHierarchyId, ancestorCoreDataObject);
            if (parentDataObject != null)
            {
                initializationParametersBuilder.SetParent(implicitHierarchyId, parentDataObject);
            }

            return initializationParametersBuilder.Build();
        }

        /// <summary>
        /// Returns null when the hierarchy id is empty, the record has no such hierarchy, the
        /// parents list is empty, or loading fails.
        /// </summary>
        private async Task<ICoreDataObject> GetDirectParentAsync(string hierarchyId, ICoreDataObject ancestorCoreDataObject)
        {
            if (string.IsNullOrEmpty(hierarchyId) || !ancestorCoreDataObject.Hierarchies.TryGetHierarchy(hierarchyId, out ICoreHierarchy hierarchy))
            {
                return null;
            }

            ICoreHierarchicalParents parents = await hierarchy.GetParentsAsync();
            // The last entry of the parents list is taken as the direct parent; for parents A then
            // B, B is loaded.
            ICoreHierarchicalParent lastParent = parents?.LastOrDefault();
            if (lastParent == null)
            {
                return null;
            }

            // A parent that cannot be loaded never blocks the document from being created.
            try
            {
                return await _dataObjectRepository.GetAsync(lastParent.ObjectType, lastParent.Guid);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shared signature of the two override builders, so one button class serves both the
        /// upload and the photo command.
        /// </summary>
        private delegate Task<CommandParametersOverride<CommandParameters>> CommandParametersOverrideFactory(ICoreDataObject ancestorCoreDataObject, ICoreLinkDefinition linkDefinitionFromAncestor);

        /// <summary>
        /// Shown only while the link field is empty (LinkFieldActionButtonViewModelBase); runs the
        /// document command and, without nested creation, links the created document to the field.
        /// </summary>
        private class DocumentLinkButtonViewModel : LinkFieldActionButtonViewModelBase
        {
            private readonly LinkFieldWidgetExtension _extension;
            private readonly string _commandId;
            private readonly CommandParametersOverrideFactory _commandParametersOverrideFactory;

            public DocumentLinkButtonViewModel(LinkFieldWidgetExtension extension, string icon, string commandId, CommandParametersOverrideFactory commandParametersOverrideFactory) : base(icon)
            {
                _extension = extension;
                _commandId = commandId;
                _commandParametersOverrideFactory = commandParametersOverrideFactory;

                // The command only wraps CreateDocumentAsync; any validity check happens inside it
                // when the command runs.
                ExecuteCommand = new AsyncCommand(async () => await CreateDocumentAsync());
            }

            private async Task CreateDocumentAsync()
            {
                if (!IsValidLinkField)
                {
                    return;
                }

                // The ancestor is read from the extension at click time, not at construction, so
                // it reflects the record currently attached.
                CommandParametersOverride<CommandParameters> commandParametersOverride = await _commandParametersOverrideFactory(_extension._ancestorCoreDataObject, LinkDefinition);
                // The command id is resolved by the handler factory; the override adjusts its
                // parameters before it runs.
                CommandResult commandResult = await _extension._commandHandlerFactory.ExecuteOnceAsync(_commandId, EmptyCommandExecutionContext.Default, commandParametersOverride);
                // With nested creation the link comes from the link definition in the
                // initialization parameters; without it the new document is linked here.
                if (!_extension._featureSet.NestedCreation.IsAvailable && commandResult.State == CommandResultState.Success &&
                    commandResult is NewCommandResult newCommandResult && newCommandResult.CoreDataObject != null)
                {
                    // Runs only on success with a created object, so a cancelled or failed command
                    // leaves the field empty.
                    await SetLinkAsync(newCommandResult.CoreDataObject);
                }
            }
        }
    }
}
