/*
 * Uploads a batch of picked files one at a time through a single-file upload function supplied by
 * the caller, with a progress popup, cancellation and retry. Each call to the public class builds
 * a new StatefulMultipleFileUploadProcess, so the lists of uploaded files, the created records and
 * the cancellation token belong to one batch only. UploadRemainingFiles is the core loop. On a
 * failure the record for the failed file is deleted and the progress popup is closed. A dialog
 * then offers Retry, which runs the loop again over the files not yet uploaded, or Cancel, which
 * cancels the token and deletes every record already created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base.Availability;
using AppStrings = DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public class MultipleFileUploadProcess : IMultipleFileUploadProcess
    {
        private readonly INavigationHelper _navigationHelper;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IAvailabilitySet _availabilitySet;

        public MultipleFileUploadProcess(
            INavigationHelper navigationHelper,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            IAvailabilitySet availabilitySet)
        {
            _navigationHelper = navigationHelper;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _availabilitySet = availabilitySet;
        }

        public async Task SaveMultipleDocument(
            IFormViewModel sourceForm,
            CommandParameters parameters, 
            FilePickerResult filePickerResult,
            Func<IFormViewModel, CommandParameters, FilePickerResult, CancellationTokenSource, Task<ICoreDataObject>> initializeAndUploadSingleFileFunction)
        {
            var process = new StatefulMultipleFileUploadProcess(
                _navigationHelper,
                _windowManager,
                _dataObjectRepository,
                _availabilitySet);

            await process.SaveMultipleDocument(sourceForm, parameters, filePickerResult, initializeAndUploadSingleFileFunction);
        }

        private class StatefulMultipleFileUploadProcess
        {
            private readonly INavigationHelper _navigationHelper;
            private readonly IWindowManager _windowManager;
            private readonly IDataObjectRepository _dataObjectRepository;
            private readonly IAvailabilitySet _availabilitySet;
            private IFormViewModel _sourceForm;
            private CommandParameters _commandParameters;
            /// <summary>
            /// The full batch as picked; this list never shrinks and gives the total shown in the
            /// progress popup.
            /// </summary>
            private List<ICrossPlatformFile> _filesToUpload;
            private FilePickMode _filePickMode;
            private PopupViewModel _progressPopUp;
            private ProgressIndicatorViewModel _progressIndicator;
            private Func<IFormViewModel, CommandParameters, FilePickerResult, CancellationTokenSource, Task<ICoreDataObject>> _initializeAndUploadSingleFileFunction;
            /// <summary>
            /// _uploadedFiles and _uploadedDataobject are filled together and only after a file's
            /// upload function has returned, so the same index refers to a file and the record
            /// created for it.
            /// </summary>
            private readonly List<ICrossPlatformFile> _uploadedFiles = new List<ICrossPlatformFile>();
            /// <summary>
            /// One token source serves the whole batch. Once cancelled it stays cancelled, and
            /// every later upload call receives it in that state.
            /// </summary>
            private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
            private readonly List<ICoreDataObject> _uploadedDataobject = new List<ICoreDataObject>(); 

            public StatefulMultipleFileUploadProcess(
                INavigationHelper navigationHelper,
                IWindowManager windowManager,
                IDataObjectRepository dataObjectRepository,
                IAvailabilitySet availabilitySet)
            {
                _navigationHelper = navigationHelper;
                _windowManager = windowManager;
                _dataObjectRepository = dataObjectRepository;
                _availabilitySet = availabilitySet;
            }

            public async Task SaveMultipleDocument(
                IFormViewModel sourceForm,
                CommandParameters parameters,
                FilePickerResult filePickerResult,
                Func<IFormViewModel, CommandParameters, FilePickerResult, CancellationTokenSource, Task<ICoreDataObject>> initializeAndUploadSingleFileFunction)
            {
                _sourceForm = sourceForm;
                _commandParameters = parameters;
                // ToList takes a fixed copy of the picked files, which the remaining-files
                // calculation relies on.
                _filesToUpload = filePickerResult.Files.ToList();
                _filePickMode = filePickerResult.FilePickMode;
                _initializeAndUploadSingleFileFunction = initializeAndUploadSingleFileFunction;

                await UploadRemainingFiles();
            }

            private async Task UploadRemainingFiles()
            {
                // The check runs on every pass, retries included, and returns before any popup is
                // shown, so there is nothing to close.
                if(!_availabilitySet.ArchiveDocumentCreationAvailable)
                {
                    await _windowManager.ShowDialogAsync(AppStrings.Strings.ErrorTitle, 
                                                   AppStrings.Strings.ErrorMessageRequireInternetConnection);
                    return;
                }

                ShowProgressPopUp();
                List<ICrossPlatformFile> filesToUpload = GetRemainingFiles();

                try
                {
                    foreach(ICrossPlatformFile file in filesToUpload)
                    {
                        // Cancellation is checked only between files; a file that is already
                        // uploading depends on the upload function reacting to the token.
                        if(_cancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }

                        await ProcessFile(file);
                    }
                }
                catch(Exception e)
                {
                    // A SaveException carries the record created for the failing file. That record
                    // was never tracked, so it is deleted here, and a later Cancel does not see
                    // it.
                    if(e is SaveException)
                    {
                        await DeleteRecordSafely(((SaveException) e).MainCoreDataObject);
                    }
                    CloseProgressPopUp();

                    //Abortion from outside, no fail reporting
                    if(e is SaveInterruptedException)
                    {
                        return;
                    }

                    // Any other exception, SaveException included, ends in the retry/cancel
                    // dialog. Files uploaded before the failure stay tracked, so a retry skips
                    // them.
                    await ShowFailPopUp();
                    return;
                }

                // Reached both after the last file and after a cancellation break.
                CloseProgressPopUp();
            }

            private async Task ProcessFile(ICrossPlatformFile file)
            {
                UpdateProgressPopUp(file);

                ICoreDataObject coreDataObject = await InitializaAndUploadFile(file);

                // Tracking happens only after the upload succeeds, so a file that throws stays in
                // the remaining set for a retry.
                TrackProgressInternally(file, coreDataObject);
            }

            private void UpdateProgressPopUp(ICrossPlatformFile file)
            {
                _progressIndicator.CurrentItemName = file.Name;
            }

            private async Task<ICoreDataObject> InitializaAndUploadFile(ICrossPlatformFile file)
            {
                var filePickerResult = new FilePickerResult(file, _filePickMode);
                // Each file gets its own FilePickerResult, using the pick mode of the original
                // batch.
                return await _initializeAndUploadSingleFileFunction(_sourceForm, _commandParameters, filePickerResult, _cancellationTokenSource);
            }

            private void TrackProgressInternally(ICrossPlatformFile file, ICoreDataObject coreDataObject)
            {
                _uploadedFiles.Add(file);
                _uploadedDataobject.Add(coreDataObject);
            }

            /// <summary>
            /// Example: batch [a, b, c], a uploaded and b failed, so the retry returns [b, c].
            /// Except compares files with their default equality and yields each remaining file
            /// once. With nothing uploaded yet, the original list is returned as it stands.
            /// </summary>
            private List<ICrossPlatformFile> GetRemainingFiles()
            {
                if(_uploadedFiles.Count > 0)
                {
                    return _filesToUpload.Except(_uploadedFiles).ToList();
                }
                return _filesToUpload;
            }

            private void ShowProgressPopUp()
            {
                // Pressing cancel in the popup starts CancelAction as fire-and-forget, because the
                // popup callback cannot await.
                _progressPopUp = _navigationHelper.ShowProgressDialog(AppStrings.Strings.UploadInProgressUploadTitle, true, () => CancelAction().Forget());
                // The cast requires the progress dialog's root widget to be a
                // ProgressIndicatorViewModel; any other widget type throws an InvalidCastException
                // here.
                _progressIndicator = (ProgressIndicatorViewModel)_progressPopUp.FormContainer.Form.RootWidget;
                InitializeProgressPopUp();
            }

            private async Task CancelAction()
            {
                await CancelAndDeleteFiles();
            }

            private async Task CancelAndDeleteFiles()
            {
                // The token is cancelled before deleting, so the upload loop stops at its next
                // check. Then each record created so far is deleted in upload order, and the tab
                // is reloaded.
                _cancellationTokenSource.Cancel();
                for(var i = 0; i < _uploadedDataobject.Count; i++)
                {
                    await DeleteRecordSafely(_uploadedDataobject[i]);
                }
                _windowManager.Window.ReloadCurrentTab().Forget();
            }

            /// <summary>
            /// Each delete is wrapped separately, so one failing delete does not stop the cancel
            /// loop or the exception handler.
            /// </summary>
            private async Task DeleteRecordSafely(ICoreDataObject file)
            {
                try
                {
                    await _dataObjectRepository.DeleteAsync(file);
                }
                catch(Exception)
                {
                    // ignored, i.e. no further handling neccessary when we cannot delete the record
                }
            }

            private void InitializeProgressPopUp()
            {
                // The total always counts the whole batch. On a retry the loop leaves the name of
                // the last uploaded file on display; for example, after 2 of 4 files it shows
                // total 4 and file b until the next file starts.
                _progressIndicator.TotalNumberOfItems = _filesToUpload.Count;
                foreach(var file in _uploadedFiles)
                {
                    _progressIndicator.CurrentItemName = file.Name;
                }
            }

            private void CloseProgressPopUp()
            {
                // Closing the popup also triggers a tab reload, which is not awaited.
                _progressPopUp.Close();
                _windowManager.Window.ReloadCurrentTab().Forget();
            }

            private async Task ShowFailPopUp()
            {
                // Retry runs the whole upload pass again, including the availability check and a
                // new popup. Cancel uses the same cancel-and-delete path as the popup's cancel
                // button.
                DialogViewModel dialogViewModel = DialogBuilder.CreateDialog(AppStrings.Strings.ErrorTitle, AppStrings.Strings.ErrorMessageSaveFailed)
                    .WithPositiveAction(AppStrings.Strings.DialogRetry, RetryAction)
                    .WithNegativeAction(AppStrings.Strings.DialogCancel, CancelAction)
                    .Build();
                await _windowManager.ShowDialogAsync(dialogViewModel);
            }

            private async Task RetryAction()
            {
                await UploadRemainingFiles();
            }
        }
    }
}
