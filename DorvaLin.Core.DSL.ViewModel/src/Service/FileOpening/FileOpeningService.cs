/*
 * Opens files either at once or later. A path can be saved as pending in application state with
 * its parameters, and OpenPendingFile later reports a stored error or checks readability, opens
 * the file and clears the path. OpenFile asks the factory for a strategy by extension and intent,
 * with the intent defaulting to adding a document. It logs any exception the strategy throws and
 * does not rethrow it. The error flag set by StoreFileOpeningError is read and reset by the next
 * OpenPendingFile call.
 */
using System.IO;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public class FileOpeningService : IFileOpeningService
    {
        private static readonly ILogger Logger = LogManager.Get<FileOpeningService>();

        private readonly IApplicationStates _applicationStates;
        private readonly IDialogManager _dialogManager;
        private readonly IFileOpeningStrategyFactory _strategyFactory;
        private readonly IStorageProvider _storageProvider;

        public FileOpeningService(IApplicationStates applicationStates, IDialogManager dialogManager,
            IFileOpeningStrategyFactory strategyFactory, IStorageProvider storageProvider)
        {
            _applicationStates = applicationStates;
            _dialogManager = dialogManager;
            _strategyFactory = strategyFactory;
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// Reads a persisted application-state flag, so an error stored earlier is still seen by a
        /// later OpenPendingFile call.
        /// </summary>
        private bool HadFileOpeningError => _applicationStates.FileOpeningError.Value;

        public void StorePendingFile(string path, FileOpeningParameters parameters = null)
        {
            // Null, empty or whitespace paths are ignored, which leaves any earlier pending path
            // and parameters as they were.
            if (!string.IsNullOrWhiteSpace(path))
            {
                _applicationStates.FileImportPath.Value = path;
                _applicationStates.FileImportParameters.Value = parameters;
            }
        }

        public void ClearPendingFile()
        {
            // Only the path is reset; the stored parameters stay, but HasPendingFile turns false
            // because it looks at the path alone.
            _applicationStates.FileImportPath.Value = string.Empty;
        }

        public void StoreFileOpeningError()
        {
            _applicationStates.FileOpeningError.Value = true;
        }

        public async Task OpenFile(string path, FileOpeningParameters parameters = null)
        {
            var crossPlatformFile = _storageProvider.GetExternalFile(path);

            // A null parameters object or a null intent both fall back to AddDocument.
            var intent = parameters?.Intent ??
                         FileOpeningParameters.OpeningIntent.AddDocument;

            // Path.GetExtension keeps the leading dot, so "report.pdf" gives ".pdf". A path with
            // no extension gives an empty string, and the factory then returns the default
            // strategy.
            var strategy = _strategyFactory.CreateFileOpeningStrategy(Path.GetExtension(path), intent);

            // If the factory returns no strategy, the call ends without doing anything.
            if (strategy != null)
            {
                try
                {
                    await strategy.ProcessFileAsync(crossPlatformFile, parameters);
                }
                catch (System.Exception e)
                {
                    // Failures are only logged, so callers of OpenFile do not see them as
                    // exceptions.
                    Logger.Error("Error on processing file in FileOpeningService", e);
                }
            }
        }

        public async Task OpenPendingFile()
        {
            // A stored error wins over a pending file. The error is cleared and shown, but the
            // pending path is kept, so a later call can still open it.
            if (HadFileOpeningError)
            {
                ClearFileOpeningError();
                await ShowFileCannotBeOpenedErrorDialog();
            }
            else if (HasPendingFile)
            {
                // Readability is checked first so that an unreadable path shows the general error
                // dialog rather than reaching a strategy.
                if (!await _storageProvider.GetExternalFile(_applicationStates.FileImportPath.Value).IsReadableAsync())
                {
                    await ShowFileCannotBeOpenedErrorDialog();
                }
                else
                {
                    await OpenFile(_applicationStates.FileImportPath.Value, _applicationStates.FileImportParameters.Value);
                }
                // The pending path is cleared after either outcome, so a failed file is not
                // retried.
                ClearPendingFile();
            }
        }

        public bool HasPendingFile => !string.IsNullOrWhiteSpace(_applicationStates.FileImportPath.Value);

        public bool CanOpenFile(string extension)
        {
            // Reports only extensions with a registered strategy. The default strategy that
            // OpenFile may fall back to is not counted.
            return _strategyFactory.HasHandlerForFileType(extension);
        }

        private void ClearFileOpeningError()
        {
            _applicationStates.FileOpeningError.Value = false;
        }

        private async Task ShowFileCannotBeOpenedErrorDialog()
        {
            await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.OpenPendingFileGeneralErrorText);
        }
    }
}
