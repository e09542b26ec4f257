/*
 * Lets the user pick photos from the camera or gallery, or a general file, and turns each pick
 * into cross-platform files capped at 20 MB. A photo request either starts one media action at
 * once or shows a popup listing the allowed, device-supported actions. Each action reports through
 * a callback, which the public ChoosePhoto turns into a Task. Picked media go through a shared
 * path that drops nulls, wraps each item, checks its size and, when needed, copies or moves it
 * into the repository's file-picker folder. ChooseFile follows the same wrap-and-size path for
 * what the subclass's PickFileAsync returns. Cancellation, caught media failures and oversize
 * picks come back as a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using Plugin.Media.Abstractions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Service.Storage;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Storage.LocalFileStorage;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
	public abstract class FilePickerBase: ICrossFilePicker
	{
		/// <summary>
		/// Compared against the file size rounded up to whole mebibytes in IsBiggerThanAllowed.
		/// </summary>
		private const int ALLOWED_FILE_SIZE_IN_MEGABYTES = 20;

		/// <summary>
		/// What a subclass's PickFileAsync returns: the file, an optional name for any copy, and a
		/// deferred stream source. CreateFileToUpload opens that stream only when the file can't be
		/// read in place.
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
				return await _getStreamFunc.Invoke();
			}
		}

		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly ISystemServices _systemServices;
		private readonly IWindowManager _windowManager;
		/// <summary>
		/// Exposed to subclasses. StorageProvider resolves external paths and lists the internal
		/// folders, and StorageItemRepository supplies the file-picker folder that copies and moves
		/// end up in.
		/// </summary>
		protected readonly IStorageProvider StorageProvider;
		protected readonly IStorageItemRepository StorageItemRepository;
		private readonly ILocalFileStorageMaintainer _localFileStorageMaintainer;
		private readonly IDialogManager _dialogManager;

		protected FilePickerBase(
			IPopupViewModelFactory popupViewModelFactory,
			ISystemServices systemServices,
			IWindowManager windowManager,
			IStorageProvider storageProvider,
			IStorageItemRepository storageItemRepository,
			ILocalFileStorageMaintainer localFileStorageMaintainer,
			IDialogManager dialogManager)
		{
			_popupViewModelFactory = popupViewModelFactory;
			_systemServices = systemServices;
			_windowManager = windowManager;
			StorageProvider = storageProvider;
			StorageItemRepository = storageItemRepository;
			_localFileStorageMaintainer = localFileStorageMaintainer;
			_dialogManager = dialogManager;
		}

		/// <summary>
		/// Implemented by each subclass; returning null means nothing was picked, and ChooseFile
		/// then returns null without showing a dialog.
		/// </summary>
		protected abstract Task<PickedFile> PickFileAsync();

		/// <summary>
		/// Two modes are always passed here, so this path always goes through the selector popup
		/// rather than a direct action.
		/// </summary>
		public Task<FilePickerResult> ChooseSinglePhoto(string caption)
		{
			return ChoosePhoto(caption, FilePickMode.PhotoFromCamera, FilePickMode.PhotoFromGallerySingleOnly);
		}

		public Task<FilePickerResult> ChoosePhoto(string caption, params FilePickMode[] allowedModes)
		{
			// No modes means everything is allowed; a lone All then still reaches the popup
			// through ExecuteSingleAllowedValue.
			if (allowedModes.Length == 0)
				allowedModes = new[]
				{
					FilePickMode.All
				};

			// Turns the callback style into a Task. The Task completes when a media action or the
			// popup's Cancel button calls the callback, with null for a cancel, a caught failure
			// or an oversize file.
			var pickingTaskCompletitionSource = new TaskCompletionSource<FilePickerResult>();

			ChoosePhoto(caption, pickedFile =>
			{
				pickingTaskCompletitionSource.SetResult(pickedFile);
			}, allowedModes);
			
			return pickingTaskCompletitionSource.Task;
		}

		private void ChoosePhoto(string caption, Action<FilePickerResult> onPhotoPicked, params FilePickMode[] allowedModes)
		{
			// Exactly one mode skips the popup and starts that action at once.
			if (allowedModes.Length == 1)
			{
				ExecuteSingleAllowedValue(caption, onPhotoPicked, allowedModes);
				return;
			}

			ShowPickModeSelector(caption, onPhotoPicked, allowedModes);
		}

		private void ExecuteSingleAllowedValue(string caption, Action<FilePickerResult> onPhotoPicked, FilePickMode[] allowedModes)
		{
			// Media actions are started fire-and-forget, so their results arrive only through
			// onPhotoPicked.
			switch (allowedModes[0])
			{
				default:
					return;
				case FilePickMode.PhotoFromCamera:
					OpenCameraAsync(onPhotoPicked).Forget();
					return;
				case FilePickMode.PhotoFromCameraMultiple:
					OpenCameraWithRepeatAsync(onPhotoPicked).Forget();
					return;
				case FilePickMode.PhotoFromGallery:
					OpenGalleryAsync(onPhotoPicked).Forget();
					return;
				case FilePickMode.PhotoFromGallerySingleOnly:
					OpenGalleryWithSinglePickOnlyAsync(onPhotoPicked).Forget();
					return;
				case FilePickMode.All:
					ShowPickModeSelector(caption, onPhotoPicked, allowedModes);
					return;
			}
		}

		private void ShowPickModeSelector(string caption, Action<FilePickerResult> onPhotoPicked, params FilePickMode[] allowedModes)
		{
			var commandList = CreateUploadPhotoCommandList(onPhotoPicked, allowedModes);
			ShowPhotoChooseModePopUp(caption, onPhotoPicked, commandList);
		}

		private CommandListViewModel CreateUploadPhotoCommandList(Action<FilePickerResult> onPhotoPicked, params FilePickMode[] allowedModes)
		{
			var commandList = new CommandListViewModel();
			var visibleCommands = new List<ICommandItem>();

			// All lets every option through, subject to camera and gallery support, except the
			// single-pick gallery entry.
			bool allOptionAllowed = allowedModes.Contains(FilePickMode.All);
			bool cameraAvailable = _systemServices.Media.IsCameraAvailable;
			bool galleryAvailable = _systemServices.Media.IsPickPhotoSupported;

			if (TakePhotoOptionAvailable(allowedModes, cameraAvailable, allOptionAllowed))
			{
				visibleCommands.Add(TakeAPhotoOption(onPhotoPicked));
			}

			if (TakeMultiplePhotosOptionAvailable(allowedModes, cameraAvailable, allOptionAllowed))
			{
				visibleCommands.Add(TakeMultiplePhotosOption(onPhotoPicked));
			}

			if (GeneralGalleryOptionAvailable(allowedModes, galleryAvailable, allOptionAllowed))
			{
				visibleCommands.Add(PickFromGalleryOption(onPhotoPicked));
			}

			// The single-pick gallery entry appears only when the general gallery entry cannot,
			// since both use the same label. For example, the modes {PhotoFromGallery,
			// PhotoFromGallerySingleOnly} list only the multi-pick entry.
			if (SinglePickOnlyGalleryAvailable(allowedModes, galleryAvailable, allOptionAllowed))
			{
				visibleCommands.Add(PickSingleOnlyFromGalleryOption(onPhotoPicked));
			}

			// Entries whose Visibility is false are dropped. With neither camera nor gallery
			// support the list is empty and the popup offers only Cancel.
			commandList.SetCommands(visibleCommands.Where(commandItem => commandItem.Visibility));
			return commandList;
		}

		/// <summary>
		/// Device support is checked before All, so All never adds a camera entry on a device
		/// without a camera.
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

		private CustomToolbarButtonViewModel TakeMultiplePhotosOption(
			Action<FilePickerResult> onPhotoPicked)
		{
			return new CustomToolbarButtonViewModel(
				Strings.UploadMultiplePhotoCommandLabel,
				new SimpleCommand(() =>
				{
					OpenCameraWithRepeatAsync(onPhotoPicked).Forget();
				}));
		}

		private CustomToolbarButtonViewModel TakeAPhotoOption(
			Action<FilePickerResult> onPhotoPicked)
		{
			return new CustomToolbarButtonViewModel(
				Strings.UploadPhotoCommandLabel,
				new SimpleCommand(() =>
				{
					OpenCameraAsync(onPhotoPicked).Forget();
				}));
		}

		private CustomToolbarButtonViewModel PickFromGalleryOption(Action<FilePickerResult> onPhotoPicked)
		{
			return new CustomToolbarButtonViewModel(
				Strings.OpenGalleryCommandTitle,
				new SimpleCommand(() =>
				{
					OpenGalleryAsync(onPhotoPicked).Forget();
				}));
		}

		private CustomToolbarButtonViewModel PickSingleOnlyFromGalleryOption(Action<FilePickerResult> onPhotoPicked)
		{
			return new CustomToolbarButtonViewModel(
				Strings.OpenGalleryCommandTitle,
				new SimpleCommand(() =>
				{
					OpenGalleryWithSinglePickOnlyAsync(onPhotoPicked).Forget();
				}));
		}

		private void ShowPhotoChooseModePopUp(string caption, Action<FilePickerResult> onPhotoPicked,
			CommandListViewModel commandListViewModel)
		{
			// A null caption becomes an empty title. Cancel reports null to the callback, which
			// completes the public ChoosePhoto Task with null.
			var photoPicked = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, caption ?? "", new[] { new PopupActionButtonViewModel(Strings.DialogCancel, PopupButtonType.Cancel, () =>
			{
				onPhotoPicked.Invoke(null);
			}, PopupClosingStrategy.Action) });
			_windowManager.ShowPopup(photoPicked);
		}

		private async Task OpenGalleryWithSinglePickOnlyAsync(Action<FilePickerResult> onUpload)
		{
			// IsMediaInUse is set only around the platform media call. If the call throws, it is
			// reset and the pick is reported as empty.
			_systemServices.IsMediaInUse = true;
			MediaFile mediaFile = null;
			try
			{
				mediaFile = await _systemServices.Media.PickPhotoAsync();
			}
			catch (Exception ex)
			{
				LogManager.Get<FilePickerBase>().Warn(ex.Message);
			}
			finally
			{
				_systemServices.IsMediaInUse = false;
			}
			// The result carries PhotoFromGallery, the same mode as multi-pick, not
			// PhotoFromGallerySingleOnly.
			await InvokeMediaFileAction(onUpload, mediaFile, FilePickMode.PhotoFromGallery);
		}

		private async Task OpenGalleryAsync(Action<FilePickerResult> onUpload)
		{
			_systemServices.IsMediaInUse = true;
			var options = new PickMediaOptions()
			{
				AlbumTitle = Strings.GalleryTitle,
				DoneLabel = Strings.DoneButtonCaption,
				CancelLabel = Strings.CancelButtonCaption
			};
			List<MediaFile> mediaFiles = null;
			try
			{
				// A null list, whether returned or left after a caught exception, ends as a null
				// callback in InvokeMediaFileAction.
				mediaFiles = await _systemServices.Media.PickPhotosAsync(options);
			}
			catch (Exception ex)
			{
				LogManager.Get<FilePickerBase>().Warn(ex.Message);
			}
			finally
			{
				_systemServices.IsMediaInUse = false;
			}
			await InvokeMediaFileAction(onUpload, mediaFiles, FilePickMode.PhotoFromGallery);
		}

		private async Task OpenCameraWithRepeatAsync(Action<FilePickerResult> onUpload)
		{
			var mediaFile = await TakeCameraImage();
			await InvokeMediaFileAction(onUpload, mediaFile, FilePickMode.PhotoFromCameraMultiple);
		}

		private async Task OpenCameraAsync(Action<FilePickerResult> onUpload)
		{
			var mediaFile = await TakeCameraImage();
			await InvokeMediaFileAction(onUpload, mediaFile, FilePickMode.PhotoFromCamera);
		}

		/// <summary>
		/// Shared by both camera modes. Any exception is logged and yields null, which
		/// InvokeMediaFileAction treats like a cancel; SaveToAlbum is false, so the shot is not
		/// stored in the device album.
		/// </summary>
		private async Task<MediaFile> TakeCameraImage()
		{
			_systemServices.IsMediaInUse = true;
			MediaFile mediaFile = null;
			try
			{
				mediaFile = await _systemServices.Media.TakePhotoAsync(new StoreCameraMediaOptions()
				{
					SaveToAlbum = false
				});
			}
			catch (Exception ex)
			{
				LogManager.Get<FilePickerBase>().Warn(ex.Message);
			}
			finally
			{
				_systemServices.IsMediaInUse = false;
			}
			return mediaFile;
		}

		private async Task InvokeMediaFileAction(Action<FilePickerResult> onUpload, MediaFile mediaFile, FilePickMode filePickMode)
		{
			// Wraps one possibly null file in a list; the overload below filters the null out.
			await InvokeMediaFileAction(onUpload, new List<MediaFile>() { mediaFile }, filePickMode);
		}

		private async Task InvokeMediaFileAction(Action<FilePickerResult> onUpload, IEnumerable<MediaFile> mediaFiles, FilePickMode filePickMode)
		{
			// A null list and null entries are both accepted; if nothing is left, the callback
			// gets null.
			var files = (mediaFiles ?? Enumerable.Empty<MediaFile>()).Where(mediaFile => mediaFile != null).ToList();
			if (!files.Any())
			{
				onUpload?.Invoke(null);
				return;
			}
			
			var crossPlatformFiles = new List<ICrossPlatformFile>();

			// Files are converted in order, and the first one over the limit aborts the whole
			// batch with an error dialog and a null result. Files converted before it may already
			// have been copied or moved into the picker folder.
			foreach (var pickedMediaFile in files)
			{
				var crossPlatformFile = await CreateCrossPlatformFile(pickedMediaFile);

				var fileSize = await crossPlatformFile.GetSizeAsync();
				if (IsBiggerThanAllowed(fileSize))
				{
					var dialogViewModel = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.ErrorMessageUploadPhotoOverTwentyMegabytes).WithPositiveAction(Strings.DialogClose).Build();
					_dialogManager.ShowDialog(dialogViewModel);
					onUpload?.Invoke(null);
					return;
				}
				crossPlatformFiles.Add(crossPlatformFile);
			}

			var pickedFileInformation = new FilePickerResult(crossPlatformFiles, filePickMode);
			onUpload?.Invoke(pickedFileInformation);
		}

		/// <summary>
		/// Returns null when nothing is picked, when the file is over the limit (after an error
		/// dialog), or when any step throws (after a different error dialog).
		/// </summary>
		public async Task<FilePickerResult> ChooseFile()
		{
			try
			{
				var pickedFile = await PickFileAsync();

				if (pickedFile != null)
				{
					var crossPlatformFile = await CreateCrossPlatformFile(pickedFile);
					var fileSize = await crossPlatformFile.GetSizeAsync();
					if (IsBiggerThanAllowed(fileSize))
					{
						var dialogViewModel = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.ErrorMessageUploadPhotoOverTwentyMegabytes).WithPositiveAction(Strings.DialogClose).Build();
						_dialogManager.ShowDialog(dialogViewModel);
					}
					else
						return new FilePickerResult(crossPlatformFile, FilePickMode.FilePicker);
				}
			}
			catch (Exception ex)
			{
				LogManager.Get<FilePickerBase>().Warn(ex.Message);
				var dialogViewModel = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.ErrorTitleErrorOccuredOnFileOpening).WithPositiveAction(Strings.DialogClose).Build();
				_dialogManager.ShowDialog(dialogViewModel);
			}
			return null;
		}

		private bool IsBiggerThanAllowed(long fileSize)
		{
			// Bytes are converted to mebibytes and rounded up before comparing. 20,971,520 bytes
			// is exactly 20 and passes, while 20,971,521 bytes rounds up to 21 and is rejected, so
			// in effect anything above 20 × 1024 × 1024 bytes fails.
			return Math.Ceiling(fileSize / 1024d / 1024d) > ALLOWED_FILE_SIZE_IN_MEGABYTES;
		}

		private async Task<ICrossPlatformFile> CreateCrossPlatformFile(MediaFile pickedMediaFile)
		{
			// Media items carry only a path and a stream. displayName is null, so any copy keeps
			// the source name, and the content type is set on whichever file comes back: the
			// original, the copy or the moved file.
			var crossPlatformFile = StorageProvider.GetExternalFile(pickedMediaFile.Path);
			var fileToProvide = await CreateFileToUpload(crossPlatformFile, null, () => Task.FromResult(pickedMediaFile.GetStream()));

			fileToProvide.SetImageContentTypeByExtension();
			return fileToProvide;
		}

		private async Task<ICrossPlatformFile> CreateCrossPlatformFile(PickedFile pickedFile)
		{
			return await CreateFileToUpload(pickedFile.File, pickedFile.DisplayName, pickedFile.GetStreamAsync);
		}

		private async Task<ICrossPlatformFile> CreateFileToUpload(ICrossPlatformFile crossPlatformFile, string displayName, Func<Task<Stream>> fileStreamFunc)
		{
			// Unreadable files are copied through the stream source into the file-picker folder;
			// the stream is opened only here and disposed after the write.
			if (!await crossPlatformFile.IsReadableAsync())
			{
				crossPlatformFile = StorageItemRepository.FilePickerFolder.GetFile(displayName ?? crossPlatformFile.Name,
					crossPlatformFile.ContentType);

				using (var sourceStream = await fileStreamFunc.Invoke())
				{
					await crossPlatformFile.WriteStreamAsync(sourceStream);
				}
			}
			else if (IsInternalFile(crossPlatformFile))
			{
				// Readable files inside an internal folder are moved, not copied, into the
				// file-picker folder, and the public folder contents are then optimized. Any other
				// readable file is returned unchanged.
				var oldFile = crossPlatformFile;
				crossPlatformFile = StorageItemRepository.FilePickerFolder.GetFile(displayName ?? crossPlatformFile.Name,
					crossPlatformFile.ContentType);

				await oldFile.MoveToAsync(crossPlatformFile);
				await _localFileStorageMaintainer.OptimizePublicFolderContents();
			}
			return crossPlatformFile;
		}

		private bool IsInternalFile(ICrossPlatformFile crossPlatformFile)
		{
			// A file with no folder or an empty folder path is never treated as internal.
			var filePath = crossPlatformFile.Folder?.Path;
			if (string.IsNullOrEmpty(filePath))
				return false;

			foreach (var folder in StorageProvider.InternalFolders)
			{
				var internalPath = folder.Path;
				if (filePath.Equals(internalPath, StringComparison.OrdinalIgnoreCase))
					return true;
				// The separator is appended so that a sibling folder sharing a prefix, such as
				// /data/app2 against the internal /data/app, does not match; both comparisons
				// ignore case.
				if (filePath.StartsWith(internalPath + StorageProvider.DirectorySeparator,
					StringComparison.OrdinalIgnoreCase))
					return true;
			}

			return false;
		}
	}

}
