/*
 * Exports an archive-type document record through the system services. The command is offered only
 * outside edit mode, and only for a document whose complete record has type ARCHIVE. Execution
 * downloads the stored file into a temporary file behind a cancelable progress popup, then passes
 * it to the system services' export call under a name built from the record. CanExecute and
 * ExecuteAsync both get the complete record from one shared CompleteCoreDataObjectCommandTask. A
 * failed or cancelled download yields null, which ExecuteAsync turns into a Failure result.
 */
namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Documents
{
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Extensions;
    using VelreRa.Logging;
    using VelreRa.Storage;
    using DorvaLin.Core.Base.Resource.Strings;
    using DorvaLin.Core.DSL.ViewModel.Command.Util;
    using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
    using DorvaLin.Core.DSL.ViewModel.Service;
    using DorvaLin.Core.Framework.Command;
    using DorvaLin.Core.Framework.Command.Handler;
    using DorvaLin.Core.Framework.Command.Result;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Layout;
    using DorvaLin.Core.Framework.Layout.Dialog;
    using DorvaLin.Core.Framework.Layout.Popup;
    using DorvaLin.Core.Storage.Common.Backend.Exceptions;
    using DorvaLin.Core.Storage.Files;
    using LorleRix.Backend;
    using LorleRix.DomainEntity;

    [HandlerForCommand("smartdesign.document.export_document")]
    public class ExportArchiveDocumentCommandHandler : CommandHandler
    {
        /// <summary>
        /// Serves both as the temporary file name and as the fallback export name when the record
        /// has no keyword.
        /// </summary>
        private const string EXPORTED_FILE_NAME = "Export";

        private static readonly ILogger Logger = LogManager.Get<ExportArchiveDocumentCommandHandler>();

        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IStorageItemRepository _storageItemRepository;

        private readonly ISystemServices _systemServices;
        private readonly IWindowManager _windowManager;
        private readonly IBackend _backend;
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public ExportArchiveDocumentCommandHandler(IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory, ISystemServices systemServices,
            IBackend backend, IDataObjectRepository dataObjectRepository,
            IStorageItemRepository storageItemRepository)
        {
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _systemServices = systemServices;
            _backend = backend;
            _storageItemRepository = storageItemRepository;
            // CanExecute polls this task without waiting, while ExecuteAsync awaits its result.
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // A source form in edit mode blocks the command before any object lookup is done.
            if (ExecutionContext.SourceForm?.Mode == Model.Form.FormState.Edit)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // The type of the source object is checked before the complete record is requested, so
            // non-documents are rejected without waiting on the task.
            if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var documentObject) ||
                documentObject.ObjectTypeName != ObjectTypeNames.Document)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // The Type field needed for the archive check comes from the complete record, so the
            // state stays Indeterminate until the task has produced it.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out var completeCoreDataObject))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            if (!IsArchiveDocument(completeCoreDataObject))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // The archive check is repeated here because ExecuteAsync does not depend on
            // CanExecute having run first.
            var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();

            if (!IsArchiveDocument(coreDataObject))
            {
                return CommandResult.Failure;
            }

            var documentFile = await DownloadArchiveFileAsync(coreDataObject.GGUID, cancellationToken);

            if (documentFile == null)
            {
                return CommandResult.Failure;
            }

            // The bool returned by the export is not inspected; Success is returned once the call
            // completes.
            await ExportFileAsync(documentFile, coreDataObject);

            return CommandResult.Success;
        }

        private bool IsArchiveDocument(ICoreDataObject coreDataObject)
        {
            // A Type of "archive" or "Archive" also matches because the comparison is
            // OrdinalIgnoreCase, and a null record yields false.
            return coreDataObject?.ObjectTypeName == ObjectTypeNames.Document &&
                   string.Equals(coreDataObject?[FieldNames.Document.Type].GetValue<string>(), "ARCHIVE",
                       System.StringComparison.OrdinalIgnoreCase);
        }

        private async Task<ICrossPlatformFile> DownloadArchiveFileAsync(GUID guid, CancellationToken cancellationToken)
        {
            // A local source lets both the popup's cancel action and the caller's token stop the
            // download; the caller's token is linked to it by the registration below.
            var cancellationTokenSource = new CancellationTokenSource();
            var progressPopup = ProgressPopupBuilder
                .CreateWithCaption(Strings.DialogDownloadingFileText)
                .MakeCancelable(() => cancellationTokenSource.Cancel())
                .Build(_popupViewModelFactory, _windowManager);

            progressPopup.Show();

            try
            {
                // Disposing the registration when the block exits detaches the caller's token from
                // the local source.
                using (cancellationToken.Register(() => cancellationTokenSource.Cancel()))
                {
                    var documentStream =
                        _storageItemRepository.GetTemporaryFile(EXPORTED_FILE_NAME);

                    await _backend.DownloadDocument(guid, documentStream, cancellationTokenSource.Token);

                    return documentStream;
                }
            }
            catch (System.OperationCanceledException)
            {
            }
            catch (OfflineNotFoundException)
            {
                // Cancellation shows no dialog, data unavailable offline gets its own message, and
                // any other exception shows a generic error and is logged. All three paths fall
                // through to return null.
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageDataNotAvailableOffline);
            }
            catch (System.Exception exception)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageFileDownloadFailed);

                Logger.Error("Downloading document failed", exception);
            }
            finally
            {
                // Runs on success, cancellation and error alike, so the popup never stays open.
                progressPopup.Close();
            }

            return null;
        }

        private Task<bool> ExportFileAsync(ICrossPlatformFile documentFile, ICoreDataObject coreDataObject)
        {
            var fileName = GetFileName(coreDataObject);

            return _systemServices.ExportFileAsync(documentFile, fileName);
        }

        private string GetFileName(ICoreDataObject coreDataObject)
        {
            // Example: Keyword "Q3 Report" with FileType "PDF" gives "Q3 Report.pdf". An empty
            // keyword with FileType "TXT" gives "Export.txt", and an empty FileType adds no
            // extension.
            var fileName = coreDataObject[FieldNames.Keyword].GetValue<string>();
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = EXPORTED_FILE_NAME;
            }

            var extension = coreDataObject[FieldNames.Document.FileType].GetValue<string>();
            if (!string.IsNullOrEmpty(extension))
            {
                fileName += "." + extension.ToLowerInvariant();
            }

            // Characters invalid in file names on the current platform are handed to ReplaceChars
            // with '_' as the replacement, for example turning "A/B.pdf" into "A_B.pdf".
            return fileName.ReplaceChars(System.IO.Path.GetInvalidFileNameChars(), '_');
        }
    }
}
