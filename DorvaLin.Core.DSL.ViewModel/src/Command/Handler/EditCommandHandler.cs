/*
 * Abstract command handler that opens an editable clone of a record shown in a form that is in
 * view mode. CanExecute stays synchronous: it reads the shared CompleteCoreDataObjectCommandTask,
 * reports Indeterminate until that task has a result, then applies the type-level and object-level
 * edit checks. ExecuteAsync checks editing availability, gets the data object from a context item
 * when one is present or from the same task otherwise, checks editability again, clones the object
 * and navigates to the edit form. Most failures show an error dialog and return Failure; a
 * canceled load returns Failure without a dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public abstract class EditCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<EditCommandHandler>();

        private readonly IRecordNavigationFactory _recordNavigationFactory;
        private readonly INavigationService _navigationService;
        private readonly ICoreDataObjectFactory _dataObjectFactory;
        private readonly IWindowManager _windowManager;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IPopupViewModelFactory _popupViewModelFactory;

        /// <summary>
        /// Built once per handler, with this handler passed in, so CanExecute and the fallback path
        /// of GetCoreDataObject read the same task.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public override bool AllowRepeatedExecution => false;

        public override int RepeatedExecutionDelayMSecs => 5000;

        protected EditCommandHandler(
            IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService,
            ICoreDataObjectFactory dataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IWindowManager windowManager,
            IAvailabilitySet availabilitySet,
            IPopupViewModelFactory popupViewModelFactory)
        {
            _recordNavigationFactory = recordNavigationFactory;
            _navigationService = navigationService;
            _dataObjectFactory = dataObjectFactory;
            _windowManager = windowManager;
            _availabilitySet = availabilitySet;
            _popupViewModelFactory = popupViewModelFactory;

            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            var executionContext = ExecutionContext;

            // A null SourceForm also lands here, because a null Mode never equals View.
            if (executionContext == null ||
                executionContext.SourceForm?.Mode != Model.Form.FormState.View)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // Until the task has a result, editability is unknown, so the state is Indeterminate
            // rather than NotExecutable.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            if (!IsRecordEditable(coreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Checked before any loading, so when editing is unavailable the record is never
            // fetched.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);

                return CommandResult.Failure;
            }

            // Null here means the user canceled the loading popup, or the context item or task
            // produced no object.
            var originalCoreDataObject = await GetCoreDataObject();

            if (originalCoreDataObject == null)
            {
                return CommandResult.Failure;
            }

            // Checked again because the object obtained here may come from a context item rather
            // than from the task that CanExecute inspected.
            if (!IsRecordEditable(originalCoreDataObject))
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageNoPermission);

                return CommandResult.Failure;
            }

            // Navigation receives the clone, never the original object.
            var clonedCoreDataObject = _dataObjectFactory.CloneForEditing(originalCoreDataObject);

            try
            {
                var navigationRequest = _recordNavigationFactory.CreateForEdit(ExecutionContext.SourceForm, clonedCoreDataObject)
                    .Build();

                _navigationService.Navigate(navigationRequest);
            }
            catch (InvalidNavigationException ex)
            {
                Logger.Error("Failed to navigate to edit form", ex);

                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);

                return CommandResult.Failure;
            }

            return CommandResult.Success;
        }

        private async Task<ICoreDataObject> GetCoreDataObject()
        {
            // A context item carrying a data object takes priority over the command task.
            if (ExecutionContext.TryGetSourceObject<IContextItemWithDataObject>(out var contextItem))
            {
                return await GetCoreDataObject(contextItem);
            }

            return await _completeCoreDataObjectCommandTask.GetResultAsync();
        }

        /// <summary>
        /// Wait for the data object of contextItem, showing a cancelable loading indicator while it is still loading.
        /// </summary>
        private async Task<ICoreDataObject> GetCoreDataObject(IContextItemWithDataObject contextItem)
        {
            // If the wait has already completed synchronously, the object is returned at once and
            // no popup is shown.
            if (contextItem.WaitLoadingAsync(true).Status == TaskStatus.RanToCompletion)
            {
                return contextItem.DataObject;
            }

            // The popup's cancel action triggers this source, and its token governs only the wait
            // below.
            var cancelationTokenSource = new CancellationTokenSource();
            var progressPopup = ProgressPopupBuilder
                .CreateWithCaption(Strings.PageLoadingIndicatorCaption)
                .MakeCancelable(() => cancelationTokenSource.Cancel())
                .Build(_popupViewModelFactory, _windowManager);
            progressPopup.Show();

            try
            {
                await contextItem.LoadAsync();
                // LoadAsync itself runs to completion; only this second wait can be canceled,
                // which raises TaskCanceledException.
                await contextItem.WaitLoadingAsync(true).AsCancelable(cancelationTokenSource.Token);

                return contextItem.DataObject;
            }
            catch (TaskCanceledException)
            {
                // Cancellation is not an error, so no dialog is shown; ExecuteAsync turns this
                // null into Failure.
                return null;
            }
            finally
            {
                // Runs on every exit path, including cancellation and exceptions, so the popup
                // never stays open.
                progressPopup.Close();
            }
        }

        /// <summary>
        /// A null object or null type definition yields false; otherwise both the type's CanEdit
        /// and the object's own Editable flag must be true.
        /// </summary>
        private bool IsRecordEditable(ICoreDataObject coreDataObject)
        {
            return coreDataObject?.ObjectTypeDefinition != null
                && coreDataObject.ObjectTypeDefinition.CanEdit
                && coreDataObject.Editable;
        }
    }
}
