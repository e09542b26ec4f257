/*
 * Models one email attachment in a list: it downloads the attachment through the backend into a
 * local preview file, then opens it with the default handler or through an app selector. The
 * download state flags act as a small state machine whose setters reset each other, and
 * StatusMessage follows from those flags and from OpenAutomatically. The owning list sets
 * FileName, Id and Guid and then calls Initialize, which resolves the local file and, with offline
 * mode on, checks for an offline copy. A click first notifies the list through
 * OnItemClickedCommand and then starts a download, and OnUnload cancels a running download.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Email
{
    public class EmailAttachmentListItemViewModel : BaseViewModel, IEmailAttachmentListItemViewModel
    {
        private readonly IBackend _backend;
        private readonly ISystemServices _systemServices;
        private readonly ISettings _settings;
        private readonly IWindowManager _windowManager;
        private readonly IStorageItemRepository _storageItemRepository;

        private readonly IOfflineFileRepository _offlineFileRepository;
        /// <summary>
        /// One source per item; its token goes to the backend download and is cancelled in
        /// OnUnload.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;

        private string _statusMessage;
        private bool _downloadingIsInProgress;
        private bool _downloadingFinished;

        /// <summary>
        /// Resolved in Initialize and used both as the download target and as the launched file, so
        /// Initialize must run before any download or launch.
        /// </summary>
        private ICrossPlatformFile _attachmentFile;
        private bool _downloadingError;
        private bool _openAutomatically;
        private bool _fileAvailable;

        public string Id { get; set; }

        public GUID Guid { get; set; }

        public string FileName { get; set; }

        public ICrossImage Icon { get; set; }

        public ICommand ItemClickedCommand => new SimpleCommand(OnItemClicked);

        public ICommand ItemLongClickedCommand => new SimpleCommand(OnItemLongClicked);

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public bool DownloadingIsInProgress
        {
            get => _downloadingIsInProgress;
            set
            {
                _downloadingIsInProgress = value;
                OnPropertyChanged(nameof(DownloadingIsInProgress));
                // Starting a download clears the finished, error and availability flags; setting a
                // flag to false cascades nothing, so these setters cannot recurse into each other.
                if (_downloadingIsInProgress)
                {
                    DownloadingFinished = false;
                    DownloadingError = false;
                    FileAvailable = false;
                }
            }
        }

        public bool DownloadingFinished
        {
            get => _downloadingFinished;
            set
            {
                _downloadingFinished = value;
                OnPropertyChanged(nameof(DownloadingFinished));
                // On completion the file becomes available, any auto-open request is consumed and
                // the message is cleared.
                if (_downloadingFinished)
                {
                    DownloadingIsInProgress = false;
                    DownloadingError = false;
                    OpenAutomatically = false;
                    FileAvailable = true;
                    StatusMessage = "";
                }
            }
        }

        public bool DownloadingError
        {
            get => _downloadingError;
            set
            {
                _downloadingError = value;
                OnPropertyChanged(nameof(DownloadingError));
                if (_downloadingError)
                {
                    DownloadingIsInProgress = false;
                    DownloadingFinished = false;
                    OpenAutomatically = false;
                    FileAvailable = false;
                    // This must come after the OpenAutomatically reset, because that setter would
                    // overwrite the failure message with an empty string.
                    StatusMessage = Strings.DownloadFailed;
                }
            }
        }

        public bool FileAvailable
        {
            get => _fileAvailable;
            set
            {
                _fileAvailable = value;
                OnPropertyChanged(nameof(FileAvailable));
            }
        }

        public SimpleCommand<EmailAttachmentListItemViewModel> OnItemClickedCommand { get; set; }

        /// <summary>
        /// Setting this flag only changes StatusMessage, to the auto-open hint or to empty; no
        /// change notification is raised for the flag itself.
        /// </summary>
        public bool OpenAutomatically
        {
            get => _openAutomatically;
            set
            {
                _openAutomatically = value;
                StatusMessage = _openAutomatically ? Strings.EmailAttachmentAutomaticOpenMessage : string.Empty;
            }
        }

        public EmailAttachmentListItemViewModel(IBackend backend, ISystemServices systemServices, ISettings settings, IWindowManager windowManager, IStorageItemRepository storageItemRepository, IOfflineFileRepository offlineFileRepository)
        {
            _backend = backend;
            _systemServices = systemServices;
            _settings = settings;
            _windowManager = windowManager;
            _storageItemRepository = storageItemRepository;
            _offlineFileRepository = offlineFileRepository;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public void Initialize()
        {
            _attachmentFile = _storageItemRepository.FilePreviewFolder.GetFile(GetLocalFileName(FileName), default(ContentType));
            if (_settings.OfflineEnabled.Value)
            {
                // Not awaited, so FileAvailable may become true some time after Initialize
                // returns.
                CheckOfflineFileStateAsync().Forget();
            }
        }

        /// <summary>
        /// Keeps the part after the last slash or backslash, e.g. "docs\a.pdf" has its separator at
        /// 4 and gives "a.pdf" from index 5; a name without separators is returned unchanged and
        /// null stays null.
        /// </summary>
        private static string GetLocalFileName(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }

            var separatorIndex = fileName.LastIndexOfAny(new[] { '/', '\\' });
            return separatorIndex < 0 ? fileName : fileName.Substring(separatorIndex + 1);
        }

        private async Task CheckOfflineFileStateAsync()
        {
            var offlineFileExists = await _offlineFileRepository.RecordFiles.GetOfflineFile((ObjectTypeName)"EMAILSTORE", Guid, Id).ExistsAsync();
            if (offlineFileExists)
            {
                FileAvailable = true;
            }
        }

        private void OnItemClicked()
        {
            // The list is notified before the state check, so it sees the state from before this
            // click starts a download and can move the auto-open request to this item.
            OnItemClickedCommand?.Execute(this);
            if (DownloadingIsInProgress || DownloadingFinished)
            {
                return;
            }

            StartDownload(false).Forget();
        }

        private void OnItemLongClicked()
        {
            // An item not yet downloaded is downloaded and then opened in the app selector;
            // otherwise the selector opens on the local file at once.
            if (!DownloadingIsInProgress && !DownloadingFinished)
            {
                StartDownload(true).Forget();
                return;
            }

            LaunchDocumentWithAppSelector();
        }

        /// <summary>
        /// IOException, BackendException and any NoConnectionException that does not wrap the
        /// Android IO error end in the error state; other exceptions are not caught here.
        /// </summary>
        public async Task StartDownload(bool openWithAppSelector)
        {
            try
            {
                DownloadingIsInProgress = true;
                await DownloadEmailAttachmentAsync();
                FinishDownload(openWithAppSelector);
            }
            catch (IOException)
            {
                DownloadingError = true;
            }
            catch (NoConnectionException ex)
            {
                // Hack to solve Java-Exception on Android, which is not mapped to given exception
                if (ex.InnerException != null && ex.InnerException.GetType().FullName.Contains("Java.IO.IOException"))
                {
                    FinishDownload(openWithAppSelector);
                }
                else
                {
                    DownloadingError = true;
                }
            }
            catch (BackendException)
            {
                DownloadingError = true;
            }
        }

        /// <summary>
        /// The app selector takes precedence over auto-open. DownloadingFinished is set last
        /// because its setter clears OpenAutomatically, which is read just before it.
        /// </summary>
        private void FinishDownload(bool openWithAppSelector)
        {
            if (openWithAppSelector)
            {
                LaunchDocumentWithAppSelector();
            }
            else if (OpenAutomatically)
            {
                LaunchDocumentAsync().Forget();
            }

            DownloadingFinished = true;
        }

        private async Task DownloadEmailAttachmentAsync()
        {
            await _backend.DownloadEmailAttachment(Guid, Id, _attachmentFile, _cancellationTokenSource.Token);
        }

        public async Task LaunchDocumentAsync()
        {
            await _systemServices.LaunchFileAsync(_attachmentFile, false);
        }

        private void LaunchDocumentWithAppSelector()
        {
            LaunchDocumentWithAppSelectorAsync().Forget();
        }

        /// <summary>
        /// Passing true asks for the app selector; a false result shows an error dialog saying no
        /// external app can open the file.
        /// </summary>
        private async Task LaunchDocumentWithAppSelectorAsync()
        {
            var success = await _systemServices.LaunchFileAsync(_attachmentFile, true);
            if (!success)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageNoExternalAppToOpenFile);
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();
            // Cancelling the token stops a download of this item that is still running.
            _cancellationTokenSource.Cancel();
        }
    }
}
