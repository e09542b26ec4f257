/*
 * Runs the save of a form's primary record and turns each kind of failure into a response the user
 * sees. ExecuteAsync gets the context item, asks CanSave, calls OnSaving, saves, and reports
 * success through a notification and OnSaved; subclasses change the flow only through these
 * virtual hooks. Failures are sorted by exception type: ETag conflicts and deleted records get
 * choice dialogs, interruptions are only logged, validation and unavailable-after-save errors show
 * dialogs, and everything else goes through HandleSavingException. Several dialog actions change
 * the record and then call ExecuteAsync again, so a retry takes the same path and can end in the
 * same dialogs.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.DSL.Model.Form;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Shared save flow for edit forms. It handles server conflicts (ETag), records deleted on the
    /// server, offline-only limitations and validation errors, each with its own dialog.
    /// </summary>
    public abstract class SaveChangesCommandHandlerBase : CommandHandler
    {
        /// <summary>
        /// Keyed to the base type, so entries from every subclass are logged under the same name.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<SaveChangesCommandHandlerBase>();
        /// <summary>
        /// Used by GetMessageFromErrorCode, whose keys are built at runtime and so cannot be
        /// reached through the static Strings properties.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(Strings));

        /// <summary>
        /// Shows dialogs and notifications and closes forms; protected so subclasses can show their
        /// own messages from the hooks.
        /// </summary>
        protected readonly IWindowManager WindowManager;
        protected readonly IDataObjectRepository DataObjectRepository;
        /// <summary>
        /// Used only by OverwriteChangesOnConflict to read the server's current ETag.
        /// </summary>
        private readonly IBackend _backend;

        protected SaveChangesCommandHandlerBase(
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            IBackend backend)
        {
            WindowManager = windowManager;
            DataObjectRepository = dataObjectRepository;
            _backend = backend;
        }

        /// <summary>
        /// The command is offered only while the form is in edit mode; in any other mode it cannot
        /// run.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return sourceForm.Mode == FormState.Edit;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // The default lookup uses a direct cast, so a primary item of another type throws
            // here, outside the try block, instead of giving null.
            var contextItem = GetDataObjectContextItem(sourceForm);

            // Without a context item there is nothing to save, and the command ends without any
            // message.
            if (contextItem == null)
            {
                return;
            }

            try
            {
                // A false result stops the save silently; the hook is expected to have informed
                // the user itself.
                if (await CanSave(sourceForm, contextItem?.DataObject) == false)
                {
                    return;
                }

                // Captured before saving, because a save assigns the GGUID and a new record could
                // no longer be told apart afterwards.
                var newlyCreatedRecord = contextItem.DataObject.GGUID == null;

                // Runs before SaveAsync and inside the try block, so changes it makes are part of
                // the save and exceptions it throws are handled like save errors.
                await OnSaving(contextItem);

                await contextItem.SaveAsync();

                if (newlyCreatedRecord)
                {
                    // Only new records get this notification; saving an existing record shows
                    // nothing at this point.
                    WindowManager.ShowNotification(new NotificationViewModel(
                        Strings.NotificationSucessfulObjectCreation,
                        "notification_icon_success"));
                }

                // Receives the flag captured before the save, so subclasses can react differently
                // to new and existing records.
                OnSaved(sourceForm, contextItem, newlyCreatedRecord);
            }
            catch (SaveFailedException exception) when (exception.InnerBackendException is IncorrectETagException)
            {
                // The filter checks the wrapped backend exception; a SaveFailedException matching
                // neither filter falls through to the general SaveFailedException catch below.
                // Conflicts are not logged.
                ShowConflictOnSaveDialog(sourceForm, sourceWidget, contextItem);
            }
            catch (SaveFailedException exception) when (exception.InnerBackendException is NotFoundException)
            {
                // The record no longer exists on the server, so the dialog's only action closes
                // the form.
                ShowItemDeletedOnSaveDialog(sourceForm);
            }
            catch (SaveFailedException exception)
            {
                // The wrapped inner exception is logged and handled rather than the wrapper, so
                // the type checks in HandleSavingException see the underlying cause.
                LogSavingError(contextItem.DataObject, exception.InnerException);
                await HandleSavingException(sourceForm, sourceWidget, contextItem, exception.InnerException);
            }
            catch (SaveInterruptedException)
            {
                // An interruption is logged at info level only and the user is not shown a
                // message.
                LogSavingInterruption(contextItem.DataObject);
            }
            catch (SaveValidationException exception)
            {
                // The validation text is shown as it comes from the exception, and nothing is
                // logged.
                var title = Strings.ErrorTitle;

                await WindowManager.ShowDialogAsync(title, exception.Message);
            }
            catch (DataObjectUnavailableAfterSavingException)
            {
                await WindowManager.ShowDialogAsync(
                        Strings.ErrorTitle,
                        Strings.ErrorDataObjectUnavailableAfterSaving);

                // Closes every open form showing this record, because its data can no longer be
                // loaded.
                WindowManager.Purge(
                    form => FormContainsDataObjectWithGuid(form, contextItem.DataObject?.GGUID));

                // Dismissed with a negative result so the caller of this form sees that the edit
                // did not complete.
                await sourceForm.DismissAsync(ModalFormResultType.Negative);
            }
            catch (Exception exception)
            {
                // Last catch, reached by any other exception; it gets the same logging and
                // handling as an unmatched SaveFailedException.
                LogSavingError(contextItem.DataObject, exception);
                await HandleSavingException(sourceForm, sourceWidget, contextItem, exception);
            }
        }

        /// <summary>
        /// Subclasses override this when the record to save is not the form's primary context item.
        /// </summary>
        protected virtual DataObjectContextItem GetDataObjectContextItem(IFormViewModel sourceForm)
        {
            return (DataObjectContextItem)sourceForm.Context.Primary;
        }

        /// <summary>
        /// Default allows every save; an override can validate or ask the user, and returning false
        /// ends ExecuteAsync without saving.
        /// </summary>
        protected virtual async Task<bool> CanSave(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
        {
            return true;
        }

        /// <summary>
        /// Empty hook, called only after a save completed without an exception.
        /// </summary>
        protected virtual void OnSaved(
            IFormViewModel sourceForm,
            DataObjectContextItem contextItem,
            bool newlyCreatedRecord)
        { }

        /// <summary>
        /// Default returns an already completed task, so saving continues at once.
        /// </summary>
        protected virtual Task OnSaving(DataObjectContextItem contextItem)
        {
            return Task.FromResult(true);
        }

        private void ShowConflictOnSaveDialog(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem)
        {
            // The dialog is shown without waiting; its actions run later as commands. Cancel only
            // closes the dialog, leaving the form open with its local changes.
            var dialog = DialogBuilder
                .CreateDialog(
                    Strings.DialogHintTitle,
                    Strings.ConflictOnSaveItemChangedMessage)
                .WithPositiveAction(
                    Strings.DialogSave,
                    new AsyncCommand(() => OverwriteChangesOnConflict(sourceForm, sourceWidget, contextItem)))
                .WithNeutralAction(
                    Strings.DocumentActionDiscardChanges,
                    new AsyncCommand(() => DiscardChangesOnConflict(sourceForm, contextItem.DataObject)))
                .WithNegativeAction(Strings.CancelButtonCaption)
                .Build();

            WindowManager.ShowDialog(dialog);
        }

        private void ShowItemDeletedOnSaveDialog(IFormViewModel sourceForm)
        {
            // Dismisses the form without an explicit result.
            var dialog = DialogBuilder
                .CreateDialog(
                    Strings.DialogHintTitle,
                    Strings.ConflictOnSaveItemDeletedMessage)
                .WithPositiveAction(Strings.DialogClose, new AsyncCommand(async () => await sourceForm.DismissAsync())).Build();

            WindowManager.ShowDialog(dialog);
        }

        private async Task OverwriteChangesOnConflict(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem)
        {
            // Declared outside the try block so it can be used after a successful fetch.
            IDataObject updatedDataObject;

            try
            {
                // Fetches only the GGUID field; the call exists solely to get the server's current
                // ETag.
                updatedDataObject = await _backend.GetDataObject(
                    contextItem.DataObject.ObjectTypeName,
                    contextItem.DataObject.GGUID,
                    false,
                    false,
                    false,
                    new[] { FieldNames.Gguid });
            }
            catch (Exception e)
            {
                // A failed ETag fetch, for example without a connection, gets the same error
                // dialogs as a failed save but is not logged.
                await HandleSavingException(sourceForm, sourceWidget, contextItem, e);
                return;
            }

            // Adopting the server ETag makes the retry overwrite the server copy instead of
            // conflicting again. If it still fails, the flow repeats through ExecuteAsync.
            contextItem.DataObject.WrappedDataObject.ETag = updatedDataObject.ETag;
            // Re-enters the full flow, including CanSave and OnSaving, rather than calling
            // SaveAsync directly.
            await ExecuteAsync(sourceForm, sourceWidget);
        }

        private async Task DiscardChangesOnConflict(
            IFormViewModel sourceForm,
            ICoreDataObject coreDataObject)
        {
            // Reloads the record from the repository to drop the local edits before the form
            // closes.
            await DataObjectRepository.GetAsync(
                coreDataObject.ObjectType,
                coreDataObject.GGUID);

            // Closes the form only after the reload has finished.
            await sourceForm.DismissAsync();
        }

        /// <summary>
        /// Predicate used by WindowManager.Purge to pick the forms showing the record that became
        /// unavailable.
        /// </summary>
        private bool FormContainsDataObjectWithGuid(IFormViewModel formViewModel, GUID gguid)
        {
            // Without a GGUID no form is treated as a match, so nothing gets purged.
            if (gguid == null)
            {
                return false;
            }

            // A form matches only when it has a context, its primary item is a
            // DataObjectContextItem and that item's GGUID equals the given one; forms with any
            // other primary item are kept.
            return formViewModel?.Context != null &&
                   formViewModel.Context.TryGetPrimary<DataObjectContextItem>(out var dataObjectContextItem) &&
                   dataObjectContextItem.Gguid != null &&
                   dataObjectContextItem.Gguid.Equals(gguid);
        }

        private void LogSavingError(ICoreDataObject coreDataObject, Exception exception)
        {
            // Missing parts become empty strings, so a null record still gives a complete log
            // line.
            var errorString =
                $"Saving failed for {$"{coreDataObject?.ObjectTypeName ?? string.Empty}"}" +
                $" data object with GGUID {$"{coreDataObject?.GGUID ?? string.Empty}"}.";

            // The exception can be null, for example when a SaveFailedException has no inner
            // exception; the line is then logged without exception details.
            if (exception != null)
            {
                Logger.Error(errorString, exception);
            }
            else
            {
                Logger.Error(errorString);
            }
        }

        private void LogSavingInterruption(ICoreDataObject coreDataObject)
        {
            // Logged at info level because an interruption is not treated as an error.
            Logger.Info($"Saving interrupted for {$"{coreDataObject?.ObjectTypeName ?? string.Empty}"}" +
                        $" data object with GGUID {$"{coreDataObject?.GGUID ?? string.Empty}"}.");
        }

        /// <summary>
        /// Both offline-limitation exceptions end here with their own dialog and return early;
        /// every other exception ends in exactly one ShowErrorMessage call.
        /// </summary>
        private async Task HandleSavingException(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem,
            Exception exception)
        {
            // These two exceptions get a dialog that lets the user save without the unsupported
            // part, instead of a plain error.
            if (exception is DependentEditNotPossibleException)
            {
                await HandleDependentDataSavingNotPossible(sourceForm, sourceWidget, contextItem);
                return;
            }

            if (exception is FormattedNoteEditNotPossibleException)
            {
                await HandleFormattedNoteSavingPossible(sourceForm, sourceWidget, contextItem);
                return;
            }

            // A server-provided display message wins. The type-specific texts below apply only
            // when it is null or empty.
            var message = (exception as BackendException)?.ErrorMessageToDisplay ?? string.Empty;
            if (string.IsNullOrEmpty(message))
            {
                if (exception is SavingContactImageNotPossibleException)
                {
                    // A contact image upload failure gets an offline-specific text.
                    message = Strings.UploadContactImageOfflineErrorMessage;
                }
                else if (exception is InternalServerErrorException)
                {
                    // Looks up a localized text keyed by the server code, for example code 42
                    // gives "ErrorMessageForServerCode_42". An unknown code yields no text, and
                    // the generic save error is used instead.
                    message = GetMessageFromErrorCode(((InternalServerErrorException)exception).ExceptionCode);
                }
                else if (exception is NoConnectionException)
                {
                    message = Strings.ErrorMessageRequireInternetConnection;
                }
                else if (exception is DistributionListAddContactFailedException)
                {
                    message = Strings.ErrorMessageDistributionListAddContactFailed;
                }
                else if (exception is DistributionListRemoveContactFailedException)
                {
                    message = Strings.NotificationContactCouldNotRemovedFromDistributionList;
                }
            }

            // The message can still be empty here, when no type matched or the server code has no
            // text; ShowErrorMessage then uses the generic text.
            ShowErrorMessage(message);
        }

        /// <summary>
        /// Awaits the dialog; Continue saves again without the position changes, Cancel leaves the
        /// record unsaved and the form open.
        /// </summary>
        private async Task HandleDependentDataSavingNotPossible(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem)
        {
            var dialog = DialogBuilder
                .CreateDialog(
                    Strings.ErrorTitle,
                    Strings.NotificationOfflineEditOfPositions)
                .WithPositiveAction(
                    Strings.NotificationOfflineEditOfPositionsContinueAction,
                    () => SaveWithoutPositions(sourceForm, sourceWidget, contextItem))
                .WithNegativeAction(Strings.DialogCancel)
                .Build();

            await WindowManager.ShowDialogAsync(dialog);
        }

        /// <summary>
        /// Same flow as for positions, reusing the positions continue caption, but only the
        /// formatted note is left out of the retry.
        /// </summary>
        private async Task HandleFormattedNoteSavingPossible(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem)
        {
            var dialog = DialogBuilder
                .CreateDialog(
                    Strings.ErrorTitle,
                    Strings.NotificationOfflineEditOfFormattedNote)
                .WithPositiveAction(
                    Strings.NotificationOfflineEditOfPositionsContinueAction,
                    () => SaveWithoutFormattedNote(sourceForm, sourceWidget, contextItem))
                .WithNegativeAction(Strings.DialogCancel)
                .Build();

            await WindowManager.ShowDialogAsync(dialog);
        }

        private async Task SaveWithoutPositions(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem)
        {
            // Clearing the dirty flags leaves the position changes out of this save; then the save
            // runs again from the start.
            contextItem.DataObject.DependentObjects.ClearDirtyFlags();

            // If the retry fails again, it may open this dialog once more.
            await ExecuteAsync(sourceForm, sourceWidget);
        }

        private async Task SaveWithoutFormattedNote(
            IFormViewModel sourceForm,
            WidgetViewModel sourceWidget,
            DataObjectContextItem contextItem)
        {
            ((SavingDataObject)contextItem.DataObject.WrappedDataObject).FormattedNoteIsDirty = false;

            await ExecuteAsync(sourceForm, sourceWidget);
        }

        protected string GetMessageFromErrorCode(string exceptionCode)
        {
            // For example code "500" gives the key "ErrorMessageForServerCode_500"; a null code
            // gives "ErrorMessageForServerCode_".
            var resourceKey = $"ErrorMessageForServerCode_{exceptionCode}";
            // ResourceManager.GetString returns null for a key with no resource, which
            // HandleSavingException's fallback turns into the generic message.
            return ResourceManager.GetString(resourceKey, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Protected so subclasses can show errors the same way; called with no argument it shows
        /// the generic text.
        /// </summary>
        protected void ShowErrorMessage(string message = null)
        {
            // Every error path ends up with some text: a null or empty message falls back to the
            // generic save-failed message.
            if (string.IsNullOrEmpty(message))
            {
                message = Strings.ErrorMessageSaveFailed;
            }

            var title = Strings.ErrorTitle;

            // Not awaited: the method returns as soon as the dialog is shown.
            WindowManager.ShowDialog(title, message);
        }
    }
}
