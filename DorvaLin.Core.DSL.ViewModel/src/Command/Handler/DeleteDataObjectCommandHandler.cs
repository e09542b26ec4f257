/*
 * Deletes the record behind an edit-mode form after the user confirms. CanExecute and ExecuteAsync
 * share one deletability check: a dependent object must still be found among its parent's loaded
 * dependent objects, and any other object must report itself deletable. ExecuteAsync first looks
 * up a recurrence period GUID. If there is one, a three-way dialog lets the user delete this
 * occurrence or the whole series; otherwise a yes/no dialog runs. Independent objects are deleted
 * through the repository, or through the backend's recurrent-event call, and then every form
 * showing that record is purged and the source form is closed on the main thread. Dependent
 * objects are instead removed from their parent's tree and the parent is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.base.delete")]
    [HandlerForCommand("smartdesign.receipts.delete")]
    public class DeleteDataObjectCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<DeleteDataObjectCommandHandler>();

        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDependentObjectTreeFactory _dependentObjectTreeFactory;
        private readonly IBackend _backend;

        public DeleteDataObjectCommandHandler(IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IMainThreadDispatcher mainThreadDispatcher,
            IDependentObjectTreeFactory dependentObjectTreeFactory,
            IBackend backend)
        {
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _dependentObjectTreeFactory = dependentObjectTreeFactory;
            _backend = backend;
        }

        /// <summary>
        /// A null source form yields NotExecutable, because null?.Mode is null and so not equal to
        /// FormState.Edit.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            var sourceForm = ExecutionContext.SourceForm;

            if (sourceForm?.Mode != FormState.Edit
                || !ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject)
                || !IsDataObjectDeletable(coreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Dependent objects are judged by whether their parent still holds them, not by their own
        /// Deletable flag. A null object is not dependent, so it falls through to the null check
        /// and yields false.
        /// </summary>
        private bool IsDataObjectDeletable(ICoreDataObject coreDataObject)
        {
            if (coreDataObject is IDependentCoreDataObject dependentCoreDataObject)
            {
                return IsDependentDataObjectDeletable(dependentCoreDataObject);
            }

            return coreDataObject != null && coreDataObject.Deletable;
        }

        /// <summary>
        /// Returns false when there is no parent, no collection for this object type, an unloaded
        /// collection or no equivalent entry. Nothing is loaded here, so an unloaded collection
        /// keeps the command disabled.
        /// </summary>
        private bool IsDependentDataObjectDeletable(IDependentCoreDataObject dependentCoreDataObject)
        {
            var parent = dependentCoreDataObject.Parent;

            if (parent == null)
            {
                return false;
            }

            ICoreDependentObjects dependentObjects;

            return parent.DependentObjects.TryGetDependentObjectCollection(dependentCoreDataObject.ObjectType, out dependentObjects)
                   && dependentObjects.Loaded
                   && dependentObjects.GetObjects(false).Any(dependentCoreDataObject.IsEquivalentTo);
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            ICoreDataObject coreDataObject;

            // Deletability is checked again here, independently of CanExecute, and Failure is
            // returned before any dialog is shown.
            if (!ExecutionContext.TryGetSourceObject(out coreDataObject) || !IsDataObjectDeletable(coreDataObject))
            {
                return CommandResult.Failure;
            }

            // A non-null period GUID selects the three-way recurrence dialog instead of the plain
            // yes/no confirmation.
            var periodGuid = await coreDataObject.Recurrences.GetPeriodGuidAsync();

            if (periodGuid != null)
            {
                var dialogResult = await ConfirmRecurrenceDeletionAsync();

                switch (dialogResult)
                {
                    // Positive is the "delete single" button and Neutral the "delete all" button,
                    // as wired in ConfirmRecurrenceDeletionAsync. A single occurrence still goes
                    // through DeleteSingleAsync, so the dependent-object path applies to it too.
                    case DialogResult.Positive:
                        return await DeleteSingleAsync(coreDataObject);
                    case DialogResult.Neutral:
                        // The whole series is deleted by the backend using the period GUID, not by
                        // the repository.
                        return await DeleteRecurrenceAsync(coreDataObject, periodGuid);
                    default:
                        // Cancel or any other dialog result deletes nothing.
                        return CommandResult.Failure;
                }
            }

            var isConfirmed = await ConfirmDeletionAsync(coreDataObject);
            if (!isConfirmed)
            {
                return CommandResult.Failure;
            }

            return await DeleteSingleAsync(coreDataObject);
        }

        private async Task<DialogResult> ConfirmRecurrenceDeletionAsync()
        {
            var deleteDataObjectConfirmationDialogTitle = Strings.RecurrenceDeleteConfirmDialogTitle;
            var recurrenceDeleteSingleReportsLabel = Strings.RecurrenceDeleteConfirmDialogDeleteSingleButton;
            var recurrenceDeleteAllReportsLabel = Strings.RecurrenceDeleteConfirmDialogDeleteAllButton;
            var deleteDataObjectRequestCancelLabel = Strings.DialogCancel;

            // ExecuteAsync switches on Positive and Neutral, so swapping these actions would
            // change which deletion runs.
            var dialogViewModel = DialogBuilder.CreateDialog(deleteDataObjectConfirmationDialogTitle,
                    Strings.RecurrenceDeleteConfirmDialogText)
                .WithPositiveAction(recurrenceDeleteSingleReportsLabel)
                .WithNeutralAction(recurrenceDeleteAllReportsLabel)
                .WithNegativeAction(deleteDataObjectRequestCancelLabel)
                .Build();

            return await _windowManager.ShowDialogAsync(dialogViewModel);
        }

        private async Task<bool> ConfirmDeletionAsync(ICoreDataObject coreDataObject)
        {
            var deleteDataObjectConfirmationDialogTitle = Strings.DeleteDataObjectConfirmationDialogTitle;
            var deleteDataObjectRequestSuccessLabel = Strings.DeleteDataObjectRequestSuccessLabel;
            var deleteDataObjectRequestCancelLabel = Strings.DeleteDataObjectRequestCancelLabel;

            var message = CreateDeletionConfirmationMessage(coreDataObject);

            var dialogViewModel = DialogBuilder.CreateDialog(deleteDataObjectConfirmationDialogTitle, message)
                .WithPositiveAction(deleteDataObjectRequestSuccessLabel)
                .WithNegativeAction(deleteDataObjectRequestCancelLabel)
                .Build();

            var dialogResult = await _windowManager.ShowDialogAsync(dialogViewModel);

            // Any result other than Positive, including a dismissed dialog, counts as not
            // confirmed.
            return dialogResult == DialogResult.Positive;
        }

        private string CreateDeletionConfirmationMessage(ICoreDataObject coreDataObject)
        {
            var baseMessage = Strings.DeleteDataObjectConfirmationDialogMessage;

            // If any child of the object's editing node is uncommitted, a warning that those
            // nested records will be discarded is appended after a blank line.
            if (coreDataObject.Editing.Node.Children.Any(child => child.IsUncommitted))
            {
                return baseMessage + Environment.NewLine + Environment.NewLine + Strings.NestedEditDiscardNestedRecordsDialogMessage;
            }

            return baseMessage;
        }

        /// <summary>
        /// Exceptions that DeleteDataObjectAsync does not turn into a dialog end up in this catch.
        /// So do all exceptions from the dependent path. Each is logged with the object type and
        /// GUID and then shown as a generic error.
        /// </summary>
        private async Task<CommandResult> DeleteSingleAsync(ICoreDataObject coreDataObject)
        {
            try
            {
                if (coreDataObject is IDependentCoreDataObject dependentCoreDataObject)
                {
                    return await DeleteDependentDataObjectAsync(dependentCoreDataObject);
                }

                return await DeleteDataObjectAsync(coreDataObject.GGUID, async () =>
                {
                    await _dataObjectRepository.DeleteAsync(coreDataObject);
                });
            }
            catch (Exception exception)
            {
                Logger.Error($"General failure while deleting {coreDataObject.ObjectTypeName} with GUID {coreDataObject.GGUID}", exception);

                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);

                return CommandResult.Failure;
            }
        }

        private async Task<CommandResult> DeleteRecurrenceAsync(ICoreDataObject coreDataObject, GUID periodGuid)
        {
            try
            {
                // The record's own GGUID, not the period GUID, is used afterwards to purge the
                // forms that show it.
                return await DeleteDataObjectAsync(coreDataObject.GGUID, async () =>
                {
                    await _backend.DeleteRecurrentEvent(coreDataObject.ObjectTypeName, periodGuid);
                });
            }
            catch (Exception exception)
            {
                Logger.Error($"Failed deleting recurrence {coreDataObject.ObjectTypeName}" +
                             $"with period GUID {coreDataObject.GGUID}", exception);

                var errorTitle = Strings.ErrorTitle;
                var errorMessageText = Strings.ErrorMessageUnknownError;

                await _windowManager.ShowDialogAsync(errorTitle, errorMessageText);

                return CommandResult.Failure;
            }
        }

        /// <summary>
        /// Only ForbiddenException, NoConnectionException and BackendException are handled here,
        /// each with its own message. Any other exception propagates to the caller's catch.
        /// </summary>
        private async Task<CommandResult> DeleteDataObjectAsync(GUID recordGuid, Func<Task> deleteAction)
        {
            void DeleteSource()
            {
                // Purge all forms with reference to the deleted data object.
                PurgeRecordForms(recordGuid);

                // Close the form.
                var sourceForm = ExecutionContext.SourceForm;
                if (sourceForm != null && !sourceForm.Unloaded)
                {
                    // The form may already be unloaded at this point, for example by the purge
                    // above, because it shows the same record.
                    sourceForm.DismissAsync();
                }
            }

            try
            {
                // The deletion runs under the context's progress display. If it throws, the forms
                // are neither purged nor closed.
                await ExecutionContext.ExecuteWithProgressAsync(deleteAction);
                // Purging and closing forms is UI work, so it is dispatched to the main thread
                // after the awaited deletion.
                _mainThreadDispatcher.Invoke(DeleteSource);
                return CommandResult.Success;
            }
            catch (ForbiddenException)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageNoPermission);
            }
            catch (NoConnectionException)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
            }
            catch (BackendException)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
            }

            return CommandResult.Failure;
        }

        private async Task<CommandResult> DeleteDependentDataObjectAsync(IDependentCoreDataObject dependentCoreDataObject)
        {
            var parentCoreDataObject = dependentCoreDataObject?.Parent;

            // Without a parent there is nothing to remove the object from. The form is dismissed
            // with a Negative result and the command fails.
            if (parentCoreDataObject == null)
            {
                if (ExecutionContext.SourceForm != null)
                {
                    await ExecutionContext.SourceForm.DismissAsync(ModalFormResultType.Negative);
                }

                return CommandResult.Failure;
            }

            // When the parent is already being edited, the removal is applied to it directly, and
            // no repository update is issued here.
            if (parentCoreDataObject.IsEditingObject)
            {
                await RemoveDependentObjectFromTreeAsync(parentCoreDataObject, dependentCoreDataObject);
            }
            else
            {
                // Otherwise the removal is applied to an editing clone of the parent, and the
                // clone is what UpdateAsync writes.
                var parentCoreDataObjectCopy = _coreDataObjectFactory.CloneForEditing(parentCoreDataObject);

                await RemoveDependentObjectFromTreeAsync(parentCoreDataObjectCopy, dependentCoreDataObject);

                // Write changed parent to database.
                await _dataObjectRepository.UpdateAsync(parentCoreDataObjectCopy);
            }

            // Close the form.
            if (ExecutionContext.SourceForm != null)
            {
                // Unlike the independent path, no forms are purged here; only the source form is
                // closed.
                await ExecutionContext.SourceForm.DismissAsync();
            }

            return CommandResult.Success;
        }

        private async Task RemoveDependentObjectFromTreeAsync(ICoreDataObject parentCoreDataObject, IDependentCoreDataObject dependentCoreDataObject)
        {
            // Remove data object from relevant tree node collection in parent.
            if (parentCoreDataObject.DependentObjects.TryGetDependentObjectCollection(dependentCoreDataObject.ObjectType, out var dependentObjects))
            {
                // The collection is loaded before the tree is built. If the parent has no
                // collection for this type, the tree is created without any loading step.
                await dependentObjects.EnsureLoadedAsync();
            }

            // The using block disposes the tree right after Remove, even if Remove throws.
            using (var dependentObjectTree = await _dependentObjectTreeFactory.CreateDependentObjectTreeAsync(parentCoreDataObject, dependentCoreDataObject.ObjectType))
            {
                dependentObjectTree.Remove(dependentCoreDataObject);
            }
        }

        /// <summary>
        /// Purges all forms with reference to the record with the specified GUID.
        /// </summary>
        /// <param name="gguid">GGUID of the record to purge</param>
        private void PurgeRecordForms(GUID gguid)
        {
            // A null GUID skips the purge, so no form is matched against it.
            if (gguid == null)
            {
                return;
            }

            // A form is purged only when its context's primary item is a data-object item with a
            // non-null Gguid equal to the given one. Null view models and null contexts never
            // match.
            _windowManager.Purge(formViewModel => formViewModel?.Context != null
                   && formViewModel.Context.TryGetPrimary(out IDataObjectContextItem dataObjectContextItem)
                   && dataObjectContextItem.Gguid != null
                   && dataObjectContextItem.Gguid.Equals(gguid));
        }
    }
}
