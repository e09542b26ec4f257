/*
 * Switches a record shown read-only into edit mode, for several command ids. CanExecute allows
 * this only on a form in read mode whose complete data object has already loaded and is writable,
 * and reports Indeterminate while that object is still loading. ExecuteAsync checks editing
 * availability and gets the data object from the context item, loading it behind a cancelable
 * progress popup if needed, or else from the shared completion task. It checks write access again,
 * clones the object for editing and navigates to the edit form.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using VelreRa.Logging;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.base.edit")]
    [HandlerForCommand("smartdesign.base.menuitem_edit_record")]
    [HandlerForCommand("smartdesign.ticket.edit_ticket")]
    [HandlerForCommand("smartdesign.task.edit_task")]
    [HandlerForCommand("smartdesign.receipts.edit")]
    public class SwitchToEditModeCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<SwitchToEditModeCommandHandler>();

        private readonly IRecordNavigationFactory _recordNavigationFactory;
        private readonly INavigationService _navigationService;
        private readonly ICoreDataObjectFactory _dataObjectFactory;
        private readonly IWindowManager _windowManager;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        /// <summary>
        /// Repeated execution is switched off; 5000 ms is the repeat delay the handler reports
        /// alongside it.
        /// </summary>
        public override bool AllowRepeatedExecution => false;

        public override int RepeatedExecutionDelayMSecs => 5000;

        public SwitchToEditModeCommandHandler(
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
            // Built here with this handler, so CanExecute and ExecuteAsync share one lookup of the
            // complete data object.
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // A null context or form also counts as not being in read mode.
            if (ExecutionContext?.SourceForm?.Mode != FormState.Read)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var coreDataObject))
            {
                // Reports "not yet known" rather than "not allowed", because the complete data
                // object has not finished loading.
                return CommandCanExecuteState.Indeterminate;
            }

            if (!IsRecordWritable(coreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(
            CancellationToken cancellationToken = new CancellationToken())
        {
            // The availability set gates editing, and the message shown is the internet-connection
            // one.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            var coreDataObject = await GetCoreDataObject();
            // Null also covers a load the user cancelled from the progress popup, so no extra
            // message is shown.
            if (coreDataObject == null)
            {
                return CommandResult.Failure;
            }

            // Checked again here because this object may come from the context item rather than
            // the shared task CanExecute used.
            if (!IsRecordWritable(coreDataObject))
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageNoPermission);
                return CommandResult.Failure;
            }

            // The edit form receives the clone rather than the read-mode object.
            var dataObjectForEdit = _dataObjectFactory.CloneForEditing(coreDataObject);

            try
            {
                var navigationRequest = _recordNavigationFactory.CreateForEdit(ExecutionContext.SourceForm, dataObjectForEdit).Build();
                _navigationService.Navigate(navigationRequest);
            }
            catch (InvalidNavigationException e)
            {
                // Only InvalidNavigationException is caught; it is logged and shown to the user as
                // an unknown error.
                Logger.Error("Failed to navigate to edit form", e);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                return CommandResult.Failure;
            }

            return CommandResult.Success;
        }

        private async Task<ICoreDataObject> GetCoreDataObject()
        {
            // A context item carrying a data object takes precedence over the shared completion
            // task.
            if (ExecutionContext.TryGetSourceObject(out IContextItemWithDataObject contextWithDataObject))
            {
                return await GetCoreDataObject(contextWithDataObject);
            }

            return await _completeCoreDataObjectCommandTask.GetResultAsync();
        }

        private async Task<ICoreDataObject> GetCoreDataObject(IContextItemWithDataObject contextItem)
        {
            // A wait task that has already run to completion means the data is loaded, so it is
            // returned without showing a popup.
            if (contextItem.WaitLoadingAsync(true).Status == TaskStatus.RanToCompletion)
            {
                return contextItem.DataObject;
            }

            // The popup's cancel action cancels this source, which aborts only the wait below and
            // not LoadAsync.
            var cancelationTokenSource = new CancellationTokenSource();
            var progressPopup = ProgressPopupBuilder.CreateWithCaption(Strings.PageLoadingIndicatorCaption)
                .MakeCancelable(() => cancelationTokenSource.Cancel())
                .Build(_popupViewModelFactory, _windowManager);
            progressPopup.Show();

            try
            {
                await contextItem.LoadAsync();
                // Cancelling makes this await throw TaskCanceledException, which is caught below
                // and turned into null.
                await contextItem.WaitLoadingAsync(true).AsCancelable(cancelationTokenSource.Token);
                return contextItem.DataObject;
            }
            catch (TaskCanceledException)
            {
                return null;
            }
            finally
            {
                // Runs on success, on cancellation and on any other exception, so the popup does
                // not stay open.
                progressPopup.Close();
            }
        }

        private bool IsRecordWritable(ICoreDataObject coreDataObject)
        {
            // A null object, a null type definition, a type that cannot be edited or a record that
            // is not writable each give false.
            return coreDataObject?.ObjectTypeDefinition != null && coreDataObject.ObjectTypeDefinition.CanEdit &&
               coreDataObject.Writable;
        }
    }
}
