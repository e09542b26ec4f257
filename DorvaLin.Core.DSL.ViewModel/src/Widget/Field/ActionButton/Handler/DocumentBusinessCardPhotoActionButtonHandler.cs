/*
 * Adds a take-photo button to a lead's business-card link fields that point at Document.
 * CanHandleField requires such a field, a creatable document type, the archive-document command,
 * business-card scanning, and capture not known to be unavailable. A click runs capture, then
 * creation, then linking. The capture service writes a JPEG into the business-card folder, and the
 * archive-document command silently creates a document from it. If nested creation is off, the new
 * document is then linked into the field. The static IsBusinessCardField is also used by
 * DocumentActionButtonHandlerBase to leave these fields to this handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Result;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler {
    public class DocumentBusinessCardPhotoActionButtonHandler : FieldActionButtonHandlerBase, IFieldDefinitionBasedActionButtonHandler {
        /// <summary>
        /// Matched case-insensitively against the field's LinkAttribute, so "bcardback" counts like
        /// "BCARDBACK".
        /// </summary>
        private static readonly ISet<string> LinkAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "BCARDFRONT",
            "BCARDBACK",
        };

        /// <summary>
        /// The same command id is used by DocumentUploadFileActionButtonHandler; here it is checked
        /// in CanHandleField and executed in CreateDocumentAsync.
        /// </summary>
        private const string NEW_ARCHIVE_DOCUMENT_COMMAND_ID = "smartdesign.document.new_archive_document";

        public class DocumentBusinessCardPhotoActionButton : LinkFieldActionButtonViewModelBase {
            private readonly IStorageItemRepository _storageItemRepository;
            private readonly IBusinessCardCaptureService _businessCardCaptureService;
            private readonly IDialogManager _dialogManager;
            private readonly ICommandHandlerFactory _commandHandlerFactory;
            private readonly IDataObjectRepository _dataObjectRepository;

            private readonly IFeatureSet _featureSet;

            /// <summary>
            /// Lead record taken from the context when the button is created; may be null, in which
            /// case the document name falls back to the field caption.
            /// </summary>
            private readonly ICoreDataObject _sourceCoreDataObject;

            public DocumentBusinessCardPhotoActionButton(IStorageItemRepository storageItemRepository, IBusinessCardCaptureService businessCardCaptureService,
                IDialogManager dialogManager, ICommandHandlerFactory commandHandlerFactory, IDataObjectRepository dataObjectRepository, IFeatureSet featureSet, ICoreDataObject sourceCoreDataObject) : base("fieldaction_take_photo") {
                this._storageItemRepository = storageItemRepository;
                this._businessCardCaptureService = businessCardCaptureService;
                this._dialogManager = dialogManager;
                this._commandHandlerFactory = commandHandlerFactory;
                this._dataObjectRepository = dataObjectRepository;
                this._featureSet = featureSet;
                _sourceCoreDataObject = sourceCoreDataObject;

                this.ExecuteCommand = new AsyncCommand(CaptureDocumentAsync);
            }

            /// <summary>
            /// Stops when capture yields no file. It links the created document only when nested
            /// creation is off, because otherwise the ancestor and link definition were passed to
            /// the command.
            /// </summary>
            private async Task CaptureDocumentAsync() {
                ICrossPlatformFile imageFile = await CaptureAsync();
                if (imageFile == null) {
                    return;
                }

                ICoreDataObject documentCoreDataObject = await CreateDocumentAsync(imageFile);
                if (!_featureSet.NestedCreation.IsAvailable && documentCoreDataObject != null) {
                    await SetLinkAsync(documentCoreDataObject);
                }
            }

            private async Task<ICrossPlatformFile> CaptureAsync() {
                // An unavailable service shows a generic error dialog and returns null, so nothing
                // is created.
                if (!await _businessCardCaptureService.IsAvailableAsync()) {
                    await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                    return null;
                }

                // Each capture gets a freshly generated GUID-based .jpg name with image/jpeg
                // content type inside the business-card folder.
                ICrossPlatformFile imageFile = _storageItemRepository.BusinessCardFolder.GetFile($"{LorleRix.DomainEntity.GUID.Generate()}.jpg", new ContentType("image/jpeg"));

                // A successful capture result counts only if the file also exists afterwards;
                // either failure returns null.
                bool success = (await _businessCardCaptureService.CaptureAsync(imageFile)).Success;
                if (success) {
                    success = await imageFile.ExistsAsync();
                }
                return success ? imageFile : null;
            }

            private async Task<ICoreDataObject> CreateDocumentAsync(ICrossPlatformFile imageFile) {
                // Example: keyword "Acme" and caption "Front" give "Acme - Front"; an empty
                // keyword or a null source object give just "Front".
                string documentName = _sourceCoreDataObject?[LorleRix.DomainEntity.FieldNames.Keyword].DisplayValue;
                documentName = string.IsNullOrEmpty(documentName) ? LinkFieldCaption : documentName + " - " + LinkFieldCaption;

                // The captured file is supplied to the command as the document's content stream,
                // and the name goes into the keyword field.
                DataObjectInitializationParametersBuilder builder = new DataObjectInitializationParametersBuilder()
                    .SetStreamProvider(new GenericFileStreamProvider(imageFile))
                    .SetFieldValue(LorleRix.DomainEntity.FieldNames.Keyword, documentName);
                // Ancestor and link definition are set only under nested creation, matching the
                // check in CaptureDocumentAsync that skips the later SetLinkAsync.
                if (_featureSet.NestedCreation.IsAvailable) {
                    builder.SetDirectAncestor(_dataObjectRepository, _sourceCoreDataObject)
                        .SetLinkDefinitionFromDirectAncestor(LinkDefinition);
                }
                IDataObjectInitializationParameters initializationParameters = builder.Build();

                // The override applies only to NewCommandParameters: it sets silent mode and the
                // built initialization parameters, and disables navigation to the created record.
                CommandResult newDocumentCommandResult = await _commandHandlerFactory.ExecuteOnceAsync(NEW_ARCHIVE_DOCUMENT_COMMAND_ID, EmptyCommandExecutionContext.Default,
                    new CommandParametersOverride<NewCommandParameters>(parameters => {
                        parameters.Silent = true;
                        parameters.InitializationParameters = initializationParameters;
                        parameters.NavigateToRecordAfterCreation = false;
                    }));
                // Returns null on a non-success state or when the result is not a
                // NewCommandResult.
                return (newDocumentCommandResult.State == CommandResultState.Success ? newDocumentCommandResult as NewCommandResult : null)?.CoreDataObject;
            }
        }

        private readonly IFeatureSet _featureSet;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IBusinessCardCaptureService _businessCardCaptureService;
        private readonly IDialogManager _dialogManager;
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IDataObjectRepository _dataObjectRepository;

        public DocumentBusinessCardPhotoActionButtonHandler(IFeatureSet featureSet, IStorageItemRepository storageItemRepository, IBusinessCardCaptureService businessCardCaptureService, IDialogManager dialogManager, ICommandDefinitionRepository commandDefinitionRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IDataObjectRepository dataObjectRepository) {
            this._featureSet = featureSet;
            this._storageItemRepository = storageItemRepository;
            this._businessCardCaptureService = businessCardCaptureService;
            this._dialogManager = dialogManager;
            this._commandDefinitionRepository = commandDefinitionRepository;
            this._objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            this._commandHandlerFactory = commandHandlerFactory;
            this._dataObjectRepository = dataObjectRepository;
        }

        /// <summary>
        /// True only for link fields of Lead records that target Document and whose LinkAttribute
        /// is non-empty and in LinkAttributes.
        /// </summary>
        public static bool IsBusinessCardField(ObjectType objectType, IFieldDefinition fieldDefinition) {
            return objectType.Name == LorleRix.DomainEntity.ObjectTypeNames.Lead &&
                   fieldDefinition.FieldType == FieldType.Link &&
                   fieldDefinition.TargetObjectType.Name == LorleRix.DomainEntity.ObjectTypeNames.Document &&
                   !string.IsNullOrEmpty(fieldDefinition.LinkAttribute) &&
                   LinkAttributes.Contains(fieldDefinition.LinkAttribute);
        }

        /// <summary>
        /// Besides the field match, the target object type's definition must be found and allow
        /// creation, and the command, feature and capture service must be available.
        /// </summary>
        public bool CanHandleField(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition) {
            return IsBusinessCardField(objectTypeDefinition.ObjectType, fieldDefinition) &&
                   _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(fieldDefinition.TargetObjectType, out IObjectTypeDefinition documentArchiveDefinition) &&
                   documentArchiveDefinition.CanCreate &&
                   _commandDefinitionRepository.CommandExists(NEW_ARCHIVE_DOCUMENT_COMMAND_ID) &&
                   _featureSet.BusinessCardScanning.IsAvailable &&
                   IsBusinessCardCaptureAvailableSynchronously();
        }

        /// <summary>
        /// Never blocks: Result is read only after the task ran to completion, so a pending,
        /// faulted or canceled task counts as available. For example, a pending task gives true,
        /// and a completed false gives false.
        /// </summary>
        private bool IsBusinessCardCaptureAvailableSynchronously() {
            Task<bool> isBusinessCardCaptureAvailable = _businessCardCaptureService.IsAvailableAsync();
            return isBusinessCardCaptureAvailable.Status != TaskStatus.RanToCompletion || isBusinessCardCaptureAvailable.Result;
        }

        public override FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition,
            IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, DorvaLin.Core.Framework.Context.IContext context) {
            ICoreDataObject coreDataObject = GetPrimaryCoreDataObject(context);
            return new DocumentBusinessCardPhotoActionButton(_storageItemRepository, _businessCardCaptureService, _dialogManager,
                _commandHandlerFactory, _dataObjectRepository, _featureSet, coreDataObject);
        }
    }
}
