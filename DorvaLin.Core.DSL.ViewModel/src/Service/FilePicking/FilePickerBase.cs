/*
 * Lets the user pick photos from the camera or gallery, or a general file, and turns each pick
 * into an upload-ready file that passes a size limit. ChoosePhoto either runs one picker straight
 * away or shows a popup listing the modes the device supports. Every picker path reports through
 * one callback, with null meaning cancelled, failed or rejected, and that callback completes the
 * task the caller awaits. Picked files are checked against the session's megabyte limit. Files
 * that cannot be read in place, or that lie in an internal folder, are copied or moved into the
 * repository's file picker folder first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Service.MediaPicking;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Storage.Files;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.FilePicking
{
    public abstract class FilePickerBase : ICrossFilePicker
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IMediaPicker _mediaPicker;
        private readonly IWindowManager _windowManager;

        protected readonly IStorageProvider StorageProvider;
        protected readonly IStorageItemRepository StorageItemRepository;
        private readonly IDialogManager _dialogManager;
        private readonly ISession _session;
        private readonly ISettings _settings;

        private const int DEFAULT_MAX_FILE_SIZE_IN_MEGABYTES = 20;
        /// <summary>
        /// Limit in megabytes from the session's document settings; it falls back to 20 when those
        /// settings are absent. IsBiggerThanAllowed treats 0 as no limit.
        /// </summary>
        private int MaxUploadFileSize => _session.Settings.Document?.MaxDocumentUploadSize ?? DEFAULT_MAX_FILE_SIZE_IN_MEGABYTES;

        protected FilePickerBase(
            IPopupViewModelFactory popupViewModelFactory,
            IMediaPicker mediaPicker,
            IWindowManager windowManager,
            IStorageProvider storageProvider,
            IStorageItemRepository storageItemRepository,
            IDialogManager dialogManager,
            ISession session,
            ISettings settings)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _mediaPicker = mediaPicker;
            _windowManager = windowManager;
            StorageProvider = storageProvider;
            StorageItemRepository = storageItemRepository;
            _dialogManager = dialogManager;
            _session = session;
            _settings = settings;
        }

        /// <summary>
        /// Wraps a file from the platform picker with its display name and a deferred stream
        /// opener. The stream is only opened in CreateFileToUpload, when the file itself cannot be
        /// read and its bytes must be copied.
        /// </summary>
        protected internal class PickedFile
        {
            private readonly Func<Task<Stream>> _getStreamFunc;

            public ICrossPlatformFile File { get; }
            public string DisplayName { get; }

            public PickedFile(ICrossPlatformFile file, string displayName, Func<Task<Stream>> getStreamFunc)
            {
                File = file;
                DisplayName = displayName;
                _getStreamFunc = getStreamFunc;
            }

            public async Task<Stream> GetStreamAsync()
            {
                return await _getStreamFunc();
            }
        }

        /// <summary>
        /// Offers camera and single-pick gallery. With both modes passed, this always goes through
        /// the mode selector popup.
        /// </summary>
        public async Task<FilePickerResult> ChooseSinglePhoto(string caption)
        {
            return await ChoosePhoto(caption, FilePickMode.PhotoFromCamera, FilePickMode.PhotoFromGallerySingleOnly);
        }

        /// <summary>
        /// Bridges the callback-based pickers to one awaitable result. ChoosePhotoAsync returns
        /// once a picker has been started or the popup shown, not when picking ends. The awaited
        /// task completes only when some path calls OnPhotoPicked: a picked result, or null for
        /// cancel, failure or an oversized file.
        /// </summary>
        public async Task<FilePickerResult> ChoosePhoto(string caption, params FilePickMode[] allowedModes)
        {
            TaskCompletionSource<FilePickerResult> pickingTaskCompletitionSource;

            void OnPhotoPicked(FilePickerResult pickedFile)
            {
                pickingTaskCompletitionSource.SetResult(pickedFile);
            }

            // An empty mode list becomes a one-element array holding the enum's default value, so
            // the single-mode branch handles it.
            if (allowedModes.Length == 0)
                allowedModes = new FilePickMode[1];

            // Created before any picker starts, so the local callback never sees it unassigned.
            pickingTaskCompletitionSource = new TaskCompletionSource<FilePickerResult>();
            await ChoosePhotoAsync(caption, OnPhotoPicked, allowedModes);
            return await pickingTaskCompletitionSource.Task;
        }

        private async Task ChoosePhotoAsync(string caption, Action<FilePickerResult> onPhotoPicked, params FilePickMode[] allowedModes)
        {
            // One mode skips the popup. Any other count, including duplicates of the same mode,
            // shows the selector.
            if (allowedModes.Length == 1)
                await ExecuteSingleAllowedValueAsync(caption, onPhotoPicked, allowedModes);
            else
                await ShowPickModeSelectorAsync(caption, onPhotoPicked, allowedModes);
        }

        /// <summary>
        /// Pickers are started fire-and-forget. RunPickerAsync still makes sure a failure reaches
        /// the callback as null. FilePickMode.All is the one case that needs the popup.
        /// </summary>
        private async Task ExecuteSingleAllowedValueAsync(string caption, Action<FilePickerResult> onPhotoPicked, FilePickMode[] allowedModes)
        {
            switch (allowedModes[0])
            {
                case FilePickMode.PhotoFromCamera:
                    RunPickerAsync(OpenCameraAsync(onPhotoPicked), onPhotoPicked).Forget();
                    break;
                case FilePickMode.PhotoFromCameraMultiple:
                    RunPickerAsync(OpenCameraWithRepeatAsync(onPhotoPicked), onPhotoPicked).Forget();
                    break;
                case FilePickMode.PhotoFromGallery:
                    RunPickerAsync(OpenGalleryAsync(onPhotoPicked), onPhotoPicked).Forget();
                    break;
                case FilePickMode.PhotoFromGallerySingleOnly:
                    RunPickerAsync(OpenGalleryWithSinglePickOnlyAsync(onPhotoPicked), onPhotoPicked).Forget();
                    break;
                case FilePickMode.All:
                    await ShowPickModeSelectorAsync(caption, onPhotoPicked, allowedModes);
                    break;
            }
        }

        /// <summary>
        /// Turns any exception from a picker into a logged error and a null result. Without this, a
        /// failed picker would leave ChoosePhoto's awaited task pending.
        /// </summary>
        private static async Task RunPickerAsync(Task pickerTask, Action<FilePickerResult> onPhotoPicked)
        {
            try
            {
                await pickerTask;
            }
            catch (Exception ex)
            {
                Logger.Error("Photo picking failed.", ex);
                onPhotoPicked.Invoke(null);
            }
        }

        /// <summary>
        /// A missing camera overrides everything, even FilePickMode.All.
        /// </summary>
        private static bool TakePhotoOptionAvailable(FilePickMode[] allowedModes, bool cameraAvailable, bool allOptionAllowed)
        {
            if (!cameraAvailable)
                return false;

            if (allOptionAllowed)
                return true;

            return allowedModes.Contains(FilePickMode.PhotoFromCamera);
        }

        private static bool TakeMultiplePhotosOptionAvailable(FilePickMode[] allowedModes, bool cameraAvailable, bool allOptionAllowed)
        {
            if (!cameraAvailable)
                return false;

            if (allOptionAllowed)
                return true;

            return allowedModes.Contains(FilePickMode.PhotoFromCameraMultiple);
        }

        private static bool GeneralGalleryOptionAvailable(FilePickMode[] allowedModes, bool galleryAvailable, bool allOptionAllowed)
        {
            if (!galleryAvailable)
                return false;

            if (allOptionAllowed)
                return true;

            return allowedModes.Contains(FilePickMode.PhotoFromGallery);
        }

        /// <summary>
        /// Left out when All or PhotoFromGallery is allowed, so the list never shows two gallery
        /// entries. Both gallery buttons use the same label.
        /// </summary>
        private static bool SinglePickOnlyGalleryAvailable(FilePickMode[] allowedModes, bool galleryAvailable, bool allOptionAllowed)
        {
            if (!galleryAvailable)
                return false;

            if (allOptionAllowed)
                return false;

            if (allowedModes.Contains(FilePickMode.PhotoFromGallery))
                return false;

            return allowedModes.Contains(FilePickMode.PhotoFromGallerySingleOnly);
        }

        /// <summary>
        /// Builds the selector entries in a fixed order: photo, multiple photos, gallery,
        /// single-pick gallery. For example, modes {All} on a device with a camera and a gallery
        /// give the first three entries. Entries whose Visibility is false are then dropped.
        /// </summary>
        private async Task<CommandListViewModel> CreateUploadPhotoCommandListAsync(Action<FilePickerResult> onPhotoPicked, params FilePickMode[] allowedModes)
        {
            var commandList = new List<ICommandItem>();

            var allOptionAllowed = allowedModes.Contains(FilePickMode.All);

            // Camera availability is queried asynchronously. Gallery availability is a plain
            // property.
            var cameraAvailable = await _mediaPicker.CanTakePhotoAsync();
            var galleryAvailable = _mediaPicker.CanPickPhoto;

            if (TakePhotoOptionAvailable(allowedModes, cameraAvailable, allOptionAllowed))
                commandList.Add(TakeAPhotoOption(onPhotoPicked));

            if (TakeMultiplePhotosOptionAvailable(allowedModes, cameraAvailable, allOptionAllowed))
                commandList.Add(TakeMultiplePhotosOption(onPhotoPicked));

            if (GeneralGalleryOptionAvailable(allowedModes, galleryAvailable, allOptionAllowed))
                commandList.Add(PickFromGalleryOption(onPhotoPicked));

            if (SinglePickOnlyGalleryAvailable(allowedModes, galleryAvailable, allOptionAllowed))
                commandList.Add(PickSingleOnlyFromGalleryOption(onPhotoPicked));

            return new CommandListViewModel(commandList.Where(commandItem => commandItem.Visibility));
        }

        private CustomToolbarButtonViewModel TakeMultiplePhotosOption(Action<FilePickerResult> onPhotoPicked)
        {
            // Each button starts its picker only when the command runs. The picker task is created
            // inside the lambda, not when the button is built.
            return new CustomToolbarButtonViewModel(Strings.UploadMultiplePhotoCommandLabel, new SimpleCommand(() => { RunPickerAsync(OpenCameraWithRepeatAsync(onPhotoPicked), onPhotoPicked).Forget(); }));
        }

        private CustomToolbarButtonViewModel TakeAPhotoOption(Action<FilePickerResult> onPhotoPicked)
        {
            return new CustomToolbarButtonViewModel(Strings.UploadPhotoCommandLabel, new SimpleCommand(() => { RunPickerAsync(OpenCameraAsync(onPhotoPicked), onPhotoPicked).Forget(); }));
        }

        private CustomToolbarButtonViewModel PickFromGalleryOption(Action<FilePickerResult> onPhotoPicked)
        {
            return new CustomToolbarButtonViewModel(Strings.OpenGalleryCommandTitle, new SimpleCommand(() => { RunPickerAsync(OpenGalleryAsync(onPhotoPicked), onPhotoPicked).Forget(); }));
        }

        private CustomToolbarButtonViewModel PickSingleOnlyFromGalleryOption(Action<FilePickerResult> onPhotoPicked)
        {
            return new CustomToolbarButtonViewModel(Strings.OpenGalleryCommandTitle, new SimpleCommand(() => { RunPickerAsync(OpenGalleryWithSinglePickOnlyAsync(onPhotoPicked), onPhotoPicked).Forget(); }));
        }

        private async Task ShowPickModeSelectorAsync(string caption, Action<FilePickerResult> onPhotoPicked, params FilePickMode[] allowedModes)
        {
            var commandListViewModel = await CreateUploadPhotoCommandListAsync(onPhotoPicked, allowedModes);
            ShowPhotoChooseModePopUp(caption, onPhotoPicked, commandListViewModel);
        }

        /// <summary>
        /// A null caption becomes an empty string. Cancel reports null through the callback, so the
        /// awaiting caller still gets a result when the user dismisses the selector.
        /// </summary>
        private void ShowPhotoChooseModePopUp(string caption, Action<FilePickerResult> onPhotoPicked, CommandListViewModel commandListViewModel)
        {
            var popUp = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, caption ?? string.Empty
                , new DialogPopupButton[] { new DialogPopupActionButton(Strings.DialogCancel, DialogPopupButtonType.Negative, () => { onPhotoPicked.Invoke(null); }, PopupClosingStrategy.CloseAfterAction) }
            );

            _windowManager.ShowPopup(popUp);
        }

        /// <summary>
        /// InUse is set for the duration of the picker call and cleared in finally, even if picking
        /// throws. The result is tagged PhotoFromGallery, and the media file is disposed after the
        /// callback has run.
        /// </summary>
        private async Task OpenGalleryWithSinglePickOnlyAsync(Action<FilePickerResult> onUpload)
        {
            IMediaFile mediaFile;
            _mediaPicker.InUse = true;
            try
            {
                // Single-pick call: only the compatible-format preference from settings is passed.
                mediaFile = await _mediaPicker.PickPhotoAsync(new PickMediaOptions { PreferCompatibleFormats = _settings.PreferCompatibleImageFormatsFromGallery.Value });
            }
            finally { _mediaPicker.InUse = false; }

            try { await InvokeMediaFileAction(onUpload, mediaFile, FilePickMode.PhotoFromGallery); }
            finally { mediaFile?.Dispose(); }
        }

        /// <summary>
        /// Multi-pick gallery: each returned media file is disposed after the result has been built
        /// and passed on. A null collection is treated as empty.
        /// </summary>
        private async Task OpenGalleryAsync(Action<FilePickerResult> onUpload)
        {
            IEnumerable<IMediaFile> mediaFiles;
            _mediaPicker.InUse = true;
            try
            {
                var pickMediaOptions = new PickMediaOptions
                {
                    AlbumTitle = Strings.GalleryTitle,
                    DoneLabel = Strings.DoneButtonCaption,
                    CancelLabel = Strings.CancelButtonCaption,
                    PreferCompatibleFormats = _settings.PreferCompatibleImageFormatsFromGallery.Value
                };
                mediaFiles = await _mediaPicker.PickPhotosAsync(pickMediaOptions);
            }
            finally
            {
                _mediaPicker.InUse = false;
            }

            try { await InvokeMediaFileAction(onUpload, mediaFiles, FilePickMode.PhotoFromGallery); }
            finally
            {
                foreach (var mediaFile in mediaFiles ?? Enumerable.Empty<IMediaFile>())
                    mediaFile?.Dispose();
            }
        }

        /// <summary>
        /// Takes one photo per call. The result is tagged PhotoFromCameraMultiple so the receiver
        /// can tell it apart from a single camera shot.
        /// </summary>
        private async Task OpenCameraWithRepeatAsync(Action<FilePickerResult> onUpload)
        {
            var mediaFile = await TakeCameraImage();

            try { await InvokeMediaFileAction(onUpload, mediaFile, FilePickMode.PhotoFromCameraMultiple); }
            finally { mediaFile?.Dispose(); }
        }

        private async Task OpenCameraAsync(Action<FilePickerResult> onUpload)
        {
            var mediaFile = await TakeCameraImage();

            try { await InvokeMediaFileAction(onUpload, mediaFile, FilePickMode.PhotoFromCamera); }
            finally { mediaFile?.Dispose(); }
        }

        /// <summary>
        /// Shares the InUse bracketing with the gallery pickers. The flag is cleared on return and
        /// on exception alike.
        /// </summary>
        private async Task<IMediaFile> TakeCameraImage()
        {
            _mediaPicker.InUse = true;
            try
            {
                return await _mediaPicker.TakePhotoAsync(new StoreCameraMediaOptions());
            }
            finally { _mediaPicker.InUse = false; }
        }

        /// <summary>
        /// Wraps one file in a list. A null file, such as a cancelled camera shot, is filtered out
        /// later and yields a null result.
        /// </summary>
        private async Task InvokeMediaFileAction(Action<FilePickerResult> onUpload, IMediaFile mediaFile, FilePickMode filePickMode)
        {
            await InvokeMediaFileAction(onUpload, new List<IMediaFile>(new[] { mediaFile }), filePickMode);
        }

        /// <summary>
        /// Nulls are removed first, and an empty or null selection reports null. Files are
        /// converted one at a time. The first file over the limit shows the error dialog and ends
        /// the whole batch with null, so none of the selection is delivered.
        /// </summary>
        private async Task InvokeMediaFileAction(Action<FilePickerResult> onUpload, IEnumerable<IMediaFile> mediaFiles, FilePickMode filePickMode)
        {
            var validFiles = mediaFiles?.Where(file => file != null).ToList();
            if (validFiles == null || !validFiles.Any())
            {
                onUpload.Invoke(null);
                return;
            }

            var convertedFiles = new List<ICrossPlatformFile>();
            foreach (var file in validFiles)
            {
                // Conversion may copy or move the file into the file picker folder before its size
                // is read.
                var convertedFile = await CreateCrossPlatformFile(file);
                var size = await convertedFile.GetSizeAsync();
                if (IsBiggerThanAllowed(size))
                {
                    var dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, string.Format(Strings.ErrorMessageUploadPhotoFileSizeTooLarge, MaxUploadFileSize))
                        .WithPositiveAction(Strings.DialogClose).Build();
                    _dialogManager.ShowDialog(dialog);

                    onUpload.Invoke(null);
                    return;
                }
                convertedFiles.Add(convertedFile);
            }
            var fileResult = new FilePickerResult(convertedFiles, filePickMode);
            onUpload?.Invoke(fileResult);
        }

        /// <summary>
        /// Returns a result only for a picked file within the size limit. Cancel, an oversized file
        /// (after its dialog) and any exception (logged, with a generic error dialog) all end at
        /// the final null.
        /// </summary>
        public async Task<FilePickerResult> ChooseFile()
        {
            try
            {
                var pickedFile = await PickFileAsync();
                if (pickedFile != null)
                {
                    var file = await CreateCrossPlatformFile(pickedFile);
                    var size = await file.GetSizeAsync();
                    if (IsBiggerThanAllowed(size))
                    {
                        var dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, string.Format(Strings.ErrorMessageUploadPhotoFileSizeTooLarge, MaxUploadFileSize))
                            .WithPositiveAction(Strings.DialogClose).Build();
                        _dialogManager.ShowDialog(dialog);
                    }
                    else
                        return new FilePickerResult(file, FilePickMode.FilePicker);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("File picking failed.", ex);
                var dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.ErrorTitleErrorOccuredOnFileOpening)
                    .WithPositiveAction(Strings.DialogClose).Build();
                _dialogManager.ShowDialog(dialog);
            }

            return null;
        }

        /// <summary>
        /// Subclasses supply the platform-specific file picker. A null return is treated as cancel.
        /// </summary>
        protected abstract Task<PickedFile> PickFileAsync();


        /// <summary>
        /// Bytes are converted to megabytes and rounded up before comparing. For example,
        /// 20,971,520 bytes is exactly 20 MB and passes a 20 MB limit, while 20,971,521 bytes
        /// rounds up to 21 and is rejected.
        /// </summary>
        private bool IsBiggerThanAllowed(long fileSize)
        {
            if (MaxUploadFileSize == 0)
                return false;

            return Math.Ceiling(fileSize / 1024d / 1024d) > MaxUploadFileSize;
        }

        /// <summary>
        /// When the picked path has no extension, one is taken from the MIME type. For example, if
        /// the lookup gave "jpg", a file named "IMG_1" would be stored as "IMG_1.jpg". The content
        /// type is then set from the resulting extension.
        /// </summary>
        private async Task<ICrossPlatformFile> CreateCrossPlatformFile(IMediaFile pickedMediaFile)
        {
            var sourceFile = StorageProvider.GetExternalFile(pickedMediaFile.Path);

            string newDisplayName = null;
            if (string.IsNullOrEmpty(sourceFile.GetExtensionWithoutDot()) && pickedMediaFile.MimeType != null && MimeTypes.TryGetExtensionForMimeType(pickedMediaFile.MimeType, out var extension))
                newDisplayName = sourceFile.Name + "." + extension;

            var copiedFile = await CreateFileToUpload(sourceFile, newDisplayName, () => pickedMediaFile.GetStreamAsync());
            copiedFile.SetImageContentTypeByExtension();
            return copiedFile;
        }

        private async Task<ICrossPlatformFile> CreateCrossPlatformFile(PickedFile pickedFile)
        {
            return await CreateFileToUpload(pickedFile.File, pickedFile.DisplayName, () => pickedFile.GetStreamAsync());
        }

        /// <summary>
        /// Three outcomes. An unreadable file is recreated in the file picker folder and filled
        /// from the stream. A file in an internal folder is moved there. Any other file is returned
        /// unchanged. A null stream leaves the new file unwritten.
        /// </summary>
        private async Task<ICrossPlatformFile> CreateFileToUpload(
            ICrossPlatformFile crossPlatformFile, string displayName, Func<Task<Stream>> fileStreamFunc)
        {
            if (!await crossPlatformFile.IsReadableAsync())
            {
                crossPlatformFile = await GetFileFromFilePickerFolderAsync(crossPlatformFile, displayName);
                // The stream is disposed when copying finishes, whatever the caller's stream
                // function returned.
                using (var stream = await fileStreamFunc())
                {
                    if (stream != null)
                        await crossPlatformFile.WriteStreamAsync(stream);
                }
            }
            else if (IsInternalFile(crossPlatformFile))
            {
                // The original reference is kept because crossPlatformFile is reassigned to the
                // move target.
                var fileToBeMoved = crossPlatformFile;
                crossPlatformFile = await GetFileFromFilePickerFolderAsync(crossPlatformFile, displayName);
                await fileToBeMoved.MoveToAsync(crossPlatformFile);
            }

            return crossPlatformFile;
        }
        /// <summary>
        /// The display name wins over the file's own name. If a file of that name already exists, a
        /// fresh subfolder named from GUID.Generate() is used, so an earlier pick is not
        /// overwritten.
        /// </summary>
        private async Task<ICrossPlatformFile> GetFileFromFilePickerFolderAsync(ICrossPlatformFile crossPlatformFile, string displayName)
        {
            var filePickerDownloadFile = StorageItemRepository.FilePickerFolder.GetFile(displayName ?? crossPlatformFile.Name, crossPlatformFile.ContentType);

            if (await filePickerDownloadFile.ExistsAsync())
                return StorageItemRepository.FilePickerFolder.GetSubFolder(GUID.Generate()).GetFile(displayName ?? crossPlatformFile.Name, crossPlatformFile.ContentType);

            return filePickerDownloadFile;
        }

        /// <summary>
        /// A folder counts as internal when its path equals an internal folder or lies below one,
        /// compared without case. A file with no folder path is never internal.
        /// </summary>
        private bool IsInternalFile(ICrossPlatformFile crossPlatformFile)
        {
            var path = crossPlatformFile.Folder?.Path;
            if (string.IsNullOrEmpty(path))
                return false;

            foreach (var internalFolder in StorageProvider.InternalFolders)
            {
                var internalFolderPath = internalFolder.Path;

                if (path.Equals(internalFolderPath, StringComparison.OrdinalIgnoreCase))
                    return true;

                // The separator is appended so that, for example, "/data/app2" does not match the
                // internal folder "/data/app".
                if (path.StartsWith(internalFolderPath + StorageProvider.DirectorySeparator, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by the photo and file picking paths for logging failures.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<FilePickerBase>();
    }
}
