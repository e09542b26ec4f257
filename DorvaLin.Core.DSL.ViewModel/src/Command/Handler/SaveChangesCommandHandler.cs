/*
 * Runs the save command for a record form that is in edit mode. ExecuteAsync checks the form and
 * data object, and SaveAsync then runs three steps. First, OnBeforeSaveAsync finishes form events,
 * validates, and runs the address duplicate check. Second, the context item saves. Third,
 * OnAfterSaveAsync dismisses the form with the result and shows a notification. Typed exceptions
 * are turned into dialogs. For edit conflicts and offline limits, the user can overwrite or
 * discard changes, and the whole of ExecuteAsync then runs again. The
 * AddressCreatedWithSkippedDuplicateCheck flag is set during the before-save step and read after a
 * successful save.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// One handler instance serves all three save command ids, so the flow below does not depend on
    /// which module raised the command.
    /// </summary>
    [HandlerForCommand("smartdesign.base.save")]
    [HandlerForCommand("smartdesign.address.save")]
    [HandlerForCommand("smartdesign.receipts.save")]
    public class SaveChangesCommandHandler : CommandHandler, ICommandHandlerWithCustomContent
    {
        /// <summary>
        /// This resource manager over the Strings resources is used only to look up server
        /// error-code messages by a name built at runtime.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(Strings));
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IBackend _backend;
        private readonly IAddressDuplicateCheckHandler _addressDuplicateCheckHandler;
        /// <summary>
        /// Feature switch that decides whether the automatic address duplicate check runs at all.
        /// </summary>
        private readonly Base.Feature.IFeatureSet _featureSet;

        private static readonly ILogger Logger = LogManager.Get<SaveChangesCommandHandler>();

        /// <summary>
        /// The label is always custom and is recomputed by GetLabel on every read. The icon is
        /// never custom, so CustomIcon is not used.
        /// </summary>
        public bool HasCustomLabel => true;

        public string? CustomLabel => GetLabel();

        public bool HasCustomIcon => false;

        public Base.Resource.Icons.CrossIcon? CustomIcon => null;

        /// <summary>
        /// The accessors store no handlers, so no change event is ever raised. A new label only
        /// appears when the caller reads CustomLabel again.
        /// </summary>
        public event EventHandler CustomContentChanged
        {
            add { }
            remove { }
        }

        public SaveChangesCommandHandler(IWindowManager windowManager, IDataObjectRepository dataObjectRepository, IBackend backend, IAddressDuplicateCheckHandler addressDuplicateCheckHandler, Base.Feature.IFeatureSet featureSet)
        {
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _backend = backend;
            _addressDuplicateCheckHandler = addressDuplicateCheckHandler;
            _featureSet = featureSet;            
        }

        /// <summary>
        /// Returns the apply label while the source object is being edited as a nested, uncommitted
        /// edit. Otherwise it returns the command definition's label, or an empty string when there
        /// is no definition or label.
        /// </summary>
        private string? GetLabel()
        {
            if (ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var sourceObject)
                && sourceObject.Editing.IsNestedAndUncommitted)
            {
                return Strings.NestedEditApplyCommandLabel;
            }

            return Definition?.Label ?? string.Empty;
        }
        
        /// <summary>
        /// The command is executable only when a source form exists and that form is in Edit mode.
        /// Every other state, including a missing form, reports NotExecutable.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            var selectedForm = ExecutionContext.SourceForm;

            if (selectedForm == null || selectedForm.Mode != FormState.Edit)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }
        
        /// <summary>
        /// Repeats the CanExecute checks because the form state may have changed. It also requires
        /// a data-object context item that wraps an ICoreDataObject. The conflict and offline
        /// recovery paths call this method again to retry the whole save, including validation and
        /// events.
        /// </summary>
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            var sourceForm = ExecutionContext.SourceForm;

            // Any failed condition returns Failure without a dialog. The pattern variable
            // coreDataObject is used here only for the log message.
            if (sourceForm == null
                || sourceForm.Mode != FormState.Edit
                || !ExecutionContext.TryGetSourceObject(out IDataObjectContextItem? contextItem)
                || contextItem.DataObject is not ICoreDataObject coreDataObject)
            {
                return CommandResult.Failure;
            }

            try
            {
                // SaveAsync handles all the expected exception types itself. Anything reaching the
                // catch below is unexpected and gets the generic save-failed dialog.
                return await SaveAsync(contextItem);
            }
            catch (Exception exception)
            {
                Logger.Error($"General failure while saving {coreDataObject.ObjectTypeName} with GUID {coreDataObject.GGUID}", exception);

                await ShowErrorAsync(Strings.ErrorMessageSaveFailed);

                return CommandResult.Failure;
            }
        }

        /// <summary>
        /// Runs the before-save steps, the actual save, and the after-save steps in order. Each
        /// known exception type maps to its own user feedback and a CommandResult.
        /// </summary>
        private async Task<CommandResult> SaveAsync(IDataObjectContextItem contextItem)
        {
            var coreDataObject = contextItem.DataObject;
            // Read before saving so that OnAfterSaveAsync knows whether this save created the
            // record. The value is not taken from the object the save returns.
            var isNewlyCreatedRecord = coreDataObject.IsNew;

            try
            {
                // Can throw SaveValidationException on validation errors. It throws
                // SaveInterruptedException when the duplicate check is cancelled or a duplicate is
                // chosen, and in both cases the save never happens.
                await OnBeforeSaveAsync(contextItem);

                var savedCoreDataObject = await contextItem.SaveAsync();

                // A null result from the save is treated as a quiet failure, with no log entry and
                // no dialog.
                if (savedCoreDataObject == null)
                {
                    return CommandResult.Failure;
                }

                await OnAfterSaveAsync(savedCoreDataObject, isNewlyCreatedRecord);

                return CommandResult.Success;
            }
            catch (SaveInterruptedException)
            {
                Logger.Info($@"Saving interrupted for {coreDataObject.ObjectTypeName} with GUID {coreDataObject.GGUID}");
            }
            catch (SaveValidationException exception)
            {
                Logger.Error($@"Validation failed for {coreDataObject.ObjectTypeName} with GUID {coreDataObject.GGUID}", exception);

                await ShowErrorAsync(exception.Message);
            }
            catch (DataObjectUnavailableAfterSavingException exception)
            {
                return await HandleDataObjectNotFoundAfterSavingAsync(coreDataObject, exception.ErrorMessageToDisplay);
            }
            catch (SaveFailedException exception)
            {
                Logger.Error($@"Failed saving {coreDataObject.ObjectTypeName} with GUID {coreDataObject.GGUID}", exception.InnerException ?? exception);
                
                return await HandleSavingExceptionAsync(contextItem, exception.InnerException, exception.ErrorMessageToDisplay);
            }
            catch (FormEventExecutionException exception)
            {
                Logger.Error($@"Failed executing form event for {coreDataObject.ObjectTypeName} with GUID {coreDataObject.GGUID}", exception);
                
                await ShowErrorAsync(exception.DisplayMessage);
            }
            
            // Reached by the catch branches that do not return themselves: interruption,
            // validation, and form-event failures.
            return CommandResult.Failure;
        }

        /// <summary>
        /// Set when the duplicate check throws. OnAfterSaveAsync clears it only after it has shown
        /// the warning following a successful save.
        /// </summary>
        private bool AddressCreatedWithSkippedDuplicateCheck
        {
            get;
            set;
        }

        /// <summary>
        /// The order is: finish pending form events, validate, run apply events, then validate
        /// again only if an apply event ran. All of this happens inside the form's progress
        /// wrapper. The duplicate check runs after the progress block has finished.
        /// </summary>
        protected virtual async Task OnBeforeSaveAsync(IDataObjectContextItem contextItem)
        {
            var sourceForm = ExecutionContext.SourceForm;
            var coreDataObject = contextItem.DataObject;

            await ExecuteWithProgressAsync(sourceForm, async () =>
            {
                if (sourceForm != null)
                {
                    await sourceForm.FinishEventsAsync();
                }

                await ValidateRecordAsync(coreDataObject);

                if (sourceForm != null)
                {
                    var eventsExecutionResult = await sourceForm.ExecuteApplyEventsAsync();

                    // Apply events run after the first validation and may change the record, so
                    // validation is repeated only when at least one of them ran.
                    if (eventsExecutionResult.EventsExecuted)
                    {
                        await ValidateRecordAsync(coreDataObject);
                    }
                }
            });

            await CheckForDuplicatesAsync(coreDataObject);
        }

        /// <summary>
        /// Runs only for new Address records that have a source form, and only when the
        /// duplicate-check feature is available. Edits of existing addresses and other object types
        /// skip it.
        /// </summary>
        private async Task CheckForDuplicatesAsync(ICoreDataObject coreDataObject)
        {
            var sourceForm = ExecutionContext.SourceForm;

            if (sourceForm == null || coreDataObject.ObjectTypeName != ObjectTypeNames.Address || !coreDataObject.IsNew || !_featureSet.AddressDuplicateCheck.IsAvailable)
            {
                return;
            }

            DuplicateCheckResult result;
            
            try
            {
                result = await _addressDuplicateCheckHandler.AutomaticCheck(coreDataObject, sourceForm);
            }
            catch (DuplicateCheckException)
            {
                AddressCreatedWithSkippedDuplicateCheck = true;
                return;
            }

            // Result types other than the two handled cases fall through, and the save continues
            // normally.
            switch (result.Type)
            {
                case DuplicateCheckResultType.Cancelled:
                    // SaveAsync catches this and returns Failure, so the form stays open for
                    // further editing.
                    throw new SaveInterruptedException();
                case DuplicateCheckResultType.DuplicateSelected:
                    // The edited object is replaced by the chosen existing record, and the form is
                    // dismissed. The interruption then ensures the new record is never saved.
                    await DuplicateRecordSelectedAsync(coreDataObject, result.SelectedCoreDataObject);
                    throw new SaveInterruptedException();
            }
        }

        private async Task DuplicateRecordSelectedAsync(ICoreDataObject coreDataObject, ICoreDataObject? selectedCoreDataObject)
        {
            await coreDataObject.Editing.ReplaceWithExistingAsync(_dataObjectRepository, selectedCoreDataObject);

            if (ExecutionContext.SourceForm != null)
            {
                // The chosen record is passed back as not newly created, so callers treat it as an
                // existing object.
                var modalFormResult = ModalFormResult.CreateWithResultObject(new DataObjectEditingResult(selectedCoreDataObject, false));
                await ExecutionContext.SourceForm.DismissAsync(modalFormResult);
            }
        }

        /// <summary>
        /// Dismisses the form with the saved object and its new-record flag, then shows at most one
        /// notification. The skipped-duplicate-check warning takes precedence over the creation
        /// success message. Updates to existing records get no notification.
        /// </summary>
        protected virtual async Task OnAfterSaveAsync(ICoreDataObject savedCoreDataObject, bool isNewlyCreatedRecord)
        {
            if (ExecutionContext.SourceForm != null)
            {
                await ExecutionContext.SourceForm.DismissAsync(ModalFormResult.CreateWithResultObject(new DataObjectEditingResult(savedCoreDataObject, isNewlyCreatedRecord)));
            }

            if (AddressCreatedWithSkippedDuplicateCheck)
            {
                ShowNotification(Strings.AddressDuplicateCheckSkippedAtSave, "notification_icon_warning");
                AddressCreatedWithSkippedDuplicateCheck = false;
            }
            else if (isNewlyCreatedRecord)
            {
                ShowNotification(Strings.NotificationSucessfulObjectCreation, "notification_icon_success");
            }
        }

        /// <summary>
        /// Without a source form, no validation is done. A non-empty error becomes a
        /// SaveValidationException whose message is a header, a blank line, and the validator's
        /// text.
        /// </summary>
        private async Task ValidateRecordAsync(ICoreDataObject coreDataObject)
        {
            var sourceForm = ExecutionContext.SourceForm;

            if (sourceForm != null)
            {
                var error = await RecordFormValidator.GetValidationErrorAsync(sourceForm, coreDataObject);

                if (!string.IsNullOrEmpty(error))
                {
                    throw new SaveValidationException(Strings.ErrorMessageHasValidationIssues + Environment.NewLine + Environment.NewLine + error);
                }
            }
        }

        #region HandleSavingExceptionAsync

        /// <summary>
        /// The precedence is: an explicit display message wins first. After that, known backend
        /// exception types may start a recovery flow. Finally, any other exception gets the generic
        /// save-failed message.
        /// </summary>
        private async Task<CommandResult> HandleSavingExceptionAsync(IDataObjectContextItem contextItem, Exception? exception, string? errorMessageToDisplay)
        {
            if (!string.IsNullOrEmpty(errorMessageToDisplay))
            {
                await ShowErrorAsync(errorMessageToDisplay);
            }

            else if (exception is BackendException backendException)
            {
                // A null result means the backend exception type has no recovery flow, so an error
                // dialog is chosen by type instead.
                var resultCommand = await TryHandleBackendExceptionAsync(contextItem, backendException);

                if (resultCommand != null)
                {
                    return resultCommand;
                }
                
                await ShowErrorForBackendExceptionAsync(backendException);
            }
            else
            {
                await ShowErrorAsync(Strings.ErrorMessageSaveFailed);
            }
            
            return CommandResult.Failure;
        }

        /// <summary>
        /// Maps specific backend exceptions to dialogs that resolve conflicts, deletions, or
        /// offline limits. It returns null for any other BackendException.
        /// </summary>
        private async Task<CommandResult?> TryHandleBackendExceptionAsync(IDataObjectContextItem contextItem, BackendException backendException)
        {
            switch (backendException)
            {
                case IncorrectETagException _:
                    {
                        return await HandleDataObjectConflictAsync(contextItem);
                    }
                case ConflictedFormattedContentException e:
                    {
                        return await HandleFormattedContentConflictAsync(contextItem, e.FieldName);
                    }
                case NotFoundException _:
                    {
                        return await HandleDataObjectNotFoundBeforeSavingAsync(contextItem);
                    }
                case DependentEditNotPossibleException _:
                    {
                        return await HandleOfflineDependentObjectsErrorAsync(contextItem);
                    }
                case SavingFormattedFieldContentNotPossibleException _:
                    {
                        return await HandleOfflineFormattedContentErrorAsync(contextItem);
                    }
                case SavingSmartTagsNotPossibleException _:
                    {
                        return await HandleOfflineSmartTagsErrorAsync(contextItem);
                    }
            }
            
            return null;
        }
        
        private async Task ShowErrorForBackendExceptionAsync(BackendException backendException)
        {
            // A message carried by the exception is preferred. Only when it is empty is a message
            // chosen by the exception type below.
            var message = backendException?.ErrorMessageToDisplay ?? string.Empty;

            if (string.IsNullOrEmpty(message))
            {
                switch (backendException)
                {
                    case SavingContactImageNotPossibleException _:
                        {
                            message = Strings.UploadContactImageOfflineErrorMessage;
                            break;
                        }
                    // The server code becomes part of a resource name. For example, code 42 looks
                    // up ErrorMessageForServerCode_42 in the current UI culture. If no such
                    // resource exists, the message is null, and ShowErrorAsync falls back to the
                    // generic save-failed text.
                    case InternalServerErrorException e when !string.IsNullOrEmpty(e.ExceptionCode):
                        {
                            var name = $"ErrorMessageForServerCode_{e.ExceptionCode}";
                            message = ResourceManager.GetString(name, System.Globalization.CultureInfo.CurrentUICulture);
                            break;
                        }
                    case NoConnectionException _:
                        {
                            message = Strings.ErrorMessageRequireInternetConnection;
                            break;
                        }
                    case DistributionListAddContactFailedException _:
                        {
                            message = Strings.ErrorMessageDistributionListAddContactFailed;
                            break;
                        }
                    case DistributionListRemoveContactFailedException _:
                        {
                            message = Strings.NotificationContactCouldNotRemovedFromDistributionList;
                            break;
                        }
                    // Types not listed here keep an empty message, which ShowErrorAsync replaces
                    // with the generic save-failed text.
                    case SavingTeamsAppointmentNotPossibleException:
                        {
                            message = Strings.ErrorMessageSavingTeamsAppointmentInOffline;
                            break;
                        }
                }
            }

            await ShowErrorAsync(message);
        }

        #endregion

        /// <summary>
        /// Positive overwrites the server version, and Neutral discards local changes and closes
        /// the form. Negative, or any other result, returns Failure and leaves the form open with
        /// its changes.
        /// </summary>
        private async Task<CommandResult> HandleDataObjectConflictAsync(IDataObjectContextItem contextItem)
        {
            var dialogResult = await ShowConflictDialogAsync(Strings.ConflictOnSaveItemChangedWithOverwriteMessage);

            switch (dialogResult)
            {
                case DialogResult.Positive:
                    return await ExecuteByOverwritingDataObjectConflictAsync(contextItem);
                case DialogResult.Neutral:
                    await DiscardDataObjectConflictAsync(contextItem);
                    break;
            }

            return CommandResult.Failure;
        }

        /// <summary>
        /// Loads the current server copy with only the GUID field, just to get its ETag. It puts
        /// that ETag on the local object and runs ExecuteAsync again. If the record changes again
        /// meanwhile, the conflict dialog can appear again on the retry.
        /// </summary>
        private async Task<CommandResult> ExecuteByOverwritingDataObjectConflictAsync(IDataObjectContextItem contextItem)
        {
            IDataObject? upToDateCoreXrmObject;

            try
            {
                upToDateCoreXrmObject = await _backend.GetDataObject(contextItem.DataObject.ObjectTypeName, contextItem.DataObject.GGUID, false, false, false, new[] { FieldNames.Gguid }, null);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed loading up-to-date data object for overwriting.", exception);

                await ShowErrorAsync(Strings.ErrorMessageSaveFailed);

                return CommandResult.Failure;
            }

            contextItem.DataObject.WrappedDataObject.ETag = upToDateCoreXrmObject.ETag;

            // save again with new ETag
            return await ExecuteAsync();
        }

        /// <summary>
        /// Fetches the record from the repository and discards the returned value, then dismisses
        /// the form without a result object.
        /// </summary>
        private async Task DiscardDataObjectConflictAsync(IDataObjectContextItem contextItem)
        {
            var coreDataObject = contextItem.DataObject;

            await _dataObjectRepository.GetAsync(coreDataObject.ObjectType, coreDataObject.GGUID);

            var sourceForm = ExecutionContext.SourceForm;

            if (sourceForm != null)
            {
                await sourceForm.DismissAsync();
            }
        }

        /// <summary>
        /// Positive overwrites the server's formatted content for this field. Neutral drops only
        /// the local changes to this field and saves the rest. Any other answer returns Failure.
        /// </summary>
        private async Task<CommandResult> HandleFormattedContentConflictAsync(IDataObjectContextItem contextItem, FieldName formattedFieldName)
        {
            var dialogResult = await ShowConflictDialogAsync(Strings.ConflictOnSaveFormattedContentMessage);

            switch (dialogResult)
            {
                case DialogResult.Positive:
                    return await ExecuteByOverwritingFormattedContentConflictAsync(contextItem, formattedFieldName);
                case DialogResult.Neutral:
                    return await ExecuteByDiscardingFormattedFieldAsync(contextItem, formattedFieldName);
                default:
                    return CommandResult.Failure;
            }
        }

        private async Task<CommandResult> ExecuteByOverwritingFormattedContentConflictAsync(IDataObjectContextItem contextItem, FieldName formattedFieldName)
        {
            BinaryResponse? upToDateFormattedContent;

            try
            {
                upToDateFormattedContent = await _backend.GetFormattedFieldContent(contextItem.DataObject.ObjectTypeName, contextItem.DataObject.GGUID, formattedFieldName);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed loading up-to-date formatted content for overwriting.", exception);

                await ShowErrorAsync(Strings.ErrorMessageSaveFailed);

                return CommandResult.Failure;
            }

            // Only saving data objects track dirty formatted fields. For other wrapped objects,
            // the overwrite cannot be applied and the command fails.
            if (contextItem.DataObject.WrappedDataObject is not ISavingDataObject savingDataObject)
            {
                return CommandResult.Failure;
            }

            // If no dirty entry matches the field, FirstOrDefault yields a default pair whose
            // Value is null. No ETag is then changed, and the save is retried as is.
            var dirtyFormattedTextField = savingDataObject.DirtyFormattedTextFields.FirstOrDefault(field => field.Key == formattedFieldName);

            if (dirtyFormattedTextField.Value != null)
            {
                dirtyFormattedTextField.Value.ETag = upToDateFormattedContent.ETag;
            }
            
            return await ExecuteAsync();
        }

        private async Task<CommandResult> ExecuteByDiscardingFormattedFieldAsync(IDataObjectContextItem contextItem, FieldName formattedFieldName)
        {
            if (contextItem.DataObject.WrappedDataObject is ISavingDataObject savingDataObject)
            {
                savingDataObject.ClearDirtyFormattedTextField(formattedFieldName);
            }

            return await ExecuteAsync();
        }

        /// <summary>
        /// Purges every form known to the window manager whose primary context item has the given
        /// GUID. A null GUID purges nothing.
        /// </summary>
        private void PurgeRecordForms(GUID? gguid)
        {
            if (gguid == null)
            {
                return;
            }

            _windowManager.Purge(formViewModel => formViewModel?.Context?.TryGetPrimary(out IDataObjectContextItem? contextItem) == true && contextItem.Gguid != null && contextItem.Gguid.Equals(gguid));
        }

        /// <summary>
        /// The record was deleted on the server before saving. The user can only close the form,
        /// which is then dismissed as Negative. Open forms for the record are purged, and the
        /// command fails.
        /// </summary>
        private async Task<CommandResult?> HandleDataObjectNotFoundBeforeSavingAsync(IDataObjectContextItem contextItem)
        {
            await ShowDismissEditFormDialogAsync(Strings.ConflictOnSaveItemDeletedMessage, ModalFormResultType.Negative);

            PurgeRecordForms(contextItem.Gguid);

            return CommandResult.Failure;
        }

        /// <summary>
        /// Returns Success because the data was saved even though the object cannot be shown
        /// afterwards. It uses the exception's message when present and otherwise a default text.
        /// </summary>
        private async Task<CommandResult> HandleDataObjectNotFoundAfterSavingAsync(ICoreDataObject coreDataObject, string? errorMessageToDisplay)
        {
            await ShowDismissEditFormDialogAsync(errorMessageToDisplay ?? Strings.ErrorDataObjectUnavailableAfterSaving, ModalFormResultType.Negative);

            PurgeRecordForms(coreDataObject.GGUID);

            return CommandResult.Success;
        }

        /// <summary>
        /// Offline edits of dependent objects cannot be saved. Choosing to continue resets every
        /// dirty dependent collection and retries the save without them. Any other answer fails.
        /// </summary>
        private async Task<CommandResult?> HandleOfflineDependentObjectsErrorAsync(IDataObjectContextItem contextItem)
        {
            var dialogResult = await ShowSaveAnywayDialogAsync(Strings.NotificationOfflineEditOfPositions);

            return dialogResult == DialogResult.Positive ? await ExecuteByDiscardingDependentObjectsAsync(contextItem) : CommandResult.Failure;
        }

        private async Task<CommandResult> ExecuteByDiscardingDependentObjectsAsync(IDataObjectContextItem contextItem)
        {
            foreach (var dirtyDependentObject in contextItem.DataObject.DependentObjects.DirtyDependentObjectCollections)
            {
                dirtyDependentObject.Reset();
            }

            return await ExecuteAsync();
        }

        /// <summary>
        /// Choosing to continue clears all dirty formatted text fields and retries. Cancelling
        /// returns Failure and keeps the edits.
        /// </summary>
        private async Task<CommandResult?> HandleOfflineFormattedContentErrorAsync(IDataObjectContextItem contextItem)
        {
            var dialogResult = await ShowSaveAnywayDialogAsync(Strings.NotificationOfflineEditOfFormattedNote);

            return dialogResult == DialogResult.Positive ? await ExecuteByDiscardingAllFormattedFieldsAsync(contextItem) : CommandResult.Failure;
        }

        private async Task<CommandResult> ExecuteByDiscardingAllFormattedFieldsAsync(IDataObjectContextItem contextItem)
        {
            (contextItem.DataObject.WrappedDataObject as ISavingDataObject)?.ClearDirtyFormattedTextFields();

            return await ExecuteAsync();
        }

        /// <summary>
        /// Choosing to continue clears all dirty user tags and retries the save without them. Any
        /// other answer fails.
        /// </summary>
        private async Task<CommandResult?> HandleOfflineSmartTagsErrorAsync(IDataObjectContextItem contextItem)
        {
            var dialogResult = await ShowSaveAnywayDialogAsync(Strings.SmartTagsEditOfflineNotSupportedMessage);

            return dialogResult == DialogResult.Positive ? await ExecuteByDiscardingAllSmartTagsAsync(contextItem) : CommandResult.Failure;
        }

        private async Task<CommandResult> ExecuteByDiscardingAllSmartTagsAsync(IDataObjectContextItem contextItem)
        {
            (contextItem.DataObject.WrappedDataObject as ISavingDataObject)?.ClearDirtyUserTags();

            return await ExecuteAsync();
        }

        /// <summary>
        /// Uses the form's progress display when a form exists. Otherwise it runs the action
        /// directly, so the before-save steps also work without a form.
        /// </summary>
        private async Task ExecuteWithProgressAsync(IFormViewModel? sourceForm, Func<Task> action)
        {
            if (sourceForm != null)
            {
                await sourceForm.ExecuteWithProgressAsync(action);
            }
            else
            {
                await action();
            }
        }

        private void ShowNotification(string message, string icon)
        {
            _windowManager.ShowNotification(new NotificationViewModel(message, icon, (ICommand?) null));
        }

        /// <summary>
        /// A null or empty message is replaced by the generic save-failed text, so an error dialog
        /// never appears empty.
        /// </summary>
        private async Task ShowErrorAsync(string? message)
        {
            message = string.IsNullOrEmpty(message) ? Strings.ErrorMessageSaveFailed : message;

            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, message);
        }

        /// <summary>
        /// The three offline save-anyway flows all share this dialog, with the same continue and
        /// cancel labels. Only the message text differs.
        /// </summary>
        private async Task<DialogResult> ShowSaveAnywayDialogAsync(string message)
        {
            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithPositiveAction(Strings.NotificationOfflineEditOfPositionsContinueAction)
                .WithNegativeAction(Strings.DialogCancel)
                .Build();

            return await _windowManager.ShowDialogAsync(dialogViewModel);
        }
        
        /// <summary>
        /// Save maps to Positive, discard changes to Neutral, and cancel to Negative. The conflict
        /// handlers branch on exactly these three results.
        /// </summary>
        private async Task<DialogResult> ShowConflictDialogAsync(string message)
        {
            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithPositiveAction(Strings.DialogSave)
                .WithNeutralAction(Strings.DocumentActionDiscardChanges)
                .WithNegativeAction(Strings.CancelButtonCaption)
                .Build();

            return await _windowManager.ShowDialogAsync(dialogViewModel);
        }

        /// <summary>
        /// The form is captured when the dialog is built. Pressing the close action dismisses that
        /// form with the given result type.
        /// </summary>
        private async Task ShowDismissEditFormDialogAsync(string message, ModalFormResultType modalFormResultType)
        {
            var sourceForm = ExecutionContext.SourceForm;

            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithPositiveAction(Strings.DialogClose, new AsyncCommand(async () =>
                {
                    await sourceForm.DismissAsync(modalFormResultType);
                }))
                .Build();

            await _windowManager.ShowDialogAsync(dialogViewModel);
        }
    }

}
