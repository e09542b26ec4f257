/*
 * Maps each icon to a local PNG under the resources folder, named by the icon's hash and a pixel
 * size chosen from its type and the device, and downloads the file when it is missing. Files can
 * be fetched one at a time or several together as one zip package from the backend. Concurrent
 * single requests for the same path wait on the download already running. Bundled requests for the
 * same backend are gathered for a short window and sent as one package request when enough files
 * have joined. All writes into icon files go through one semaphore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;

using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Resources;

using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Crafty.Icons;

namespace DorvaLin.Core.Storage.Files.Resources.CraftyIcons
{
	/// <summary>
	/// Each CraftyIconResourceFile created here is given this instance, which acts as both the
	/// storage and the downloader.
	/// </summary>
	internal class CraftyIconResourceFileStorage :
		ICraftyIconResourceFileStorage,
		ICraftyIconResourceFileDownloader
	{
		/// <summary>
		/// Smallest number of files worth a package request; a smaller bundle is aborted and each
		/// of its files is fetched on its own.
		/// </summary>
		private const int BUNDLE_MIN_ICONS = 4;
		private static readonly ILogger Logger = LogManager.Get<CraftyIconResourceFileStorage>();
		/// <summary>
		/// How long the first caller of a new bundle waits for other requests to join it before
		/// sending the package.
		/// </summary>
		private static readonly TimeSpan BundleCollectTime = TimeSpan.FromMilliseconds(250.0);

		private readonly IStorageItemRepository _storageItemRepository;
		private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
		private readonly ICrossDispatcher _crossDispatcher;
		private readonly IServerFeatureSet _serverFeatureSet;

		/// <summary>
		/// Maps a device-independent size to its pixel size, so the calculator runs once for each
		/// distinct size.
		/// </summary>
		private readonly IDictionary<double, int> _iconPixelSizeCache = new Dictionary<double, int>();
		/// <summary>
		/// Evaluated on first use by an App icon; any non-phone device gets the tablet selector
		/// size.
		/// </summary>
		private readonly Lazy<bool> _prefersLargeInAppIconsLazy;

		private readonly object _singleQueueLock = new object();
		/// <summary>
		/// Storage path mapped to the single download now running for it; the entry is removed when
		/// that download ends, whatever its outcome.
		/// </summary>
		private readonly Dictionary<string, Task> _singleQueuedPaths = new Dictionary<string, Task>();

		private readonly object _bundleLock = new object();
		/// <summary>
		/// At most one open bundle per backend; it is removed when its collect window ends, so
		/// later requests start a new bundle.
		/// </summary>
		private readonly Dictionary<IBackend, CraftyIconResourceFileDownloadBundle> _bundles =
			new Dictionary<IBackend, CraftyIconResourceFileDownloadBundle>();

		/// <summary>
		/// Lets one write run at a time, whether that is a single icon file or the extraction of a
		/// whole package.
		/// </summary>
		private readonly SemaphoreSlim _fileWriteSemaphore = new SemaphoreSlim(1);

		public CraftyIconResourceFileStorage(
			IStorageItemRepository storageItemRepository,
			IDeviceInfoProvider deviceInfoProvider,
			IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
			ICrossDispatcher crossDispatcher,
			IServerFeatureSet serverFeatureSet)
		{
			_storageItemRepository = storageItemRepository;
			_deviceDependentSizeCalculator = deviceDependentSizeCalculator;
			_crossDispatcher = crossDispatcher;
			_serverFeatureSet = serverFeatureSet;

			_prefersLargeInAppIconsLazy = new Lazy<bool>(() => !deviceInfoProvider.IsPhoneDevice);
		}

		#region ICraftyIconResourceFileStorage implementation

		/// <summary>
		/// Returns null for a null icon or for one without a hash, since no file name can be
		/// formed.
		/// </summary>
		public ICraftyIconResourceFile Get(CrossCraftyIcon icon)
		{
			if (icon == null)
				return null;

			var file = GetIconFile(icon);
			return file != null ?
				new CraftyIconResourceFile(icon, file, this) :
				null;
		}

		private ICrossPlatformFile GetIconFile(CrossCraftyIcon icon)
		{
			if (string.IsNullOrEmpty(icon.Hash))
				return null;

			// Each icon type gets its own subfolder, e.g. Command becomes "command".
			var folderType = icon.Type.ToString().ToLowerInvariant();

			var iconsFolder = _storageItemRepository.ResourcesFolder
				.GetSubFolder("CraftyIcons")
				.GetSubFolder(folderType);

			var iconSize = GetIconSize(icon);
			// For example, hash "abc" at 48 pixels gives "abc_48.png", so each size of the same
			// icon is stored as a separate file.
			var iconFileName = $"{icon.Hash}_{iconSize}.png";

			return iconsFolder.GetFile(
				iconFileName,
				new ContentType("image/png", null));
		}

		private int GetIconSize(CrossCraftyIcon icon)
		{
			// A command whose second parameter ends in ".radialmenu", in any case, uses the radial
			// menu size; every other command uses the command size.
			double GetCommandIconSize(CrossCraftyIcon commandIcon)
			{
				var iconType = commandIcon.GetParameterOrDefault(1);
				if (iconType != null && iconType.EndsWith(".radialmenu", StringComparison.OrdinalIgnoreCase))
					return Dimensions.RadialMenuIconSize;

				return Dimensions.CommandIconSize;
			}

			double deviceIndependentSize;

			// A null icon, and any type without its own case here, falls to the list icon size.
			switch (icon?.Type)
			{
				case CrossCraftyIconType.App:
					deviceIndependentSize = _prefersLargeInAppIconsLazy.Value
						? Dimensions.AppSelectorIconSizeTablet
						: Dimensions.AppSelectorIconSizePhone;
					break;

				case CrossCraftyIconType.Link:
					deviceIndependentSize = Dimensions.CommandIconSize;
					break;

				case CrossCraftyIconType.Command:
					deviceIndependentSize = GetCommandIconSize(icon);
					break;

				case CrossCraftyIconType.Field:
					deviceIndependentSize = Dimensions.FieldIconSize;
					break;

				default:
					deviceIndependentSize = Dimensions.ListIconSize;
					break;
			}

			int iconPixelSize;
			// For example, when two icon types share the same point size, the second lookup reuses
			// the cached pixel value and does not call the calculator again.
			if (!_iconPixelSizeCache.TryGetValue(deviceIndependentSize, out iconPixelSize))
			{
				iconPixelSize = _deviceDependentSizeCalculator.ConvertPointsToPixels(deviceIndependentSize);
				_iconPixelSizeCache[deviceIndependentSize] = iconPixelSize;
			}

			return iconPixelSize;
		}

		/// <summary>
		/// Builds the server-side identity of an icon from its parameters. Returns null when a
		/// required parameter is empty; ExecuteSingleDownloadAsync then does nothing, and
		/// ExecutePackagedDownloadAsync leaves that file out of the package.
		/// </summary>
		private CraftyIconReference GetIconReference(CrossCraftyIcon icon)
		{
			var reference = icon.GetParameterOrDefault(0);
			if (string.IsNullOrEmpty(reference))
				return null;

			var size = GetIconSize(icon);

			switch (icon.Type)
			{
				case CrossCraftyIconType.App:
					return CraftyIconReference.App(reference, size);

				case CrossCraftyIconType.DataObject:
					var dataObjectVarName = reference;

					// For a data object the id is optional, so there are two reference forms.
					var dataObjectId = icon.GetParameterOrDefault(1);
					if (string.IsNullOrEmpty(dataObjectId))
						return CraftyIconReference.DataObject(dataObjectVarName, size);
					else
						return CraftyIconReference.DataObject(dataObjectVarName, dataObjectId, size);

				case CrossCraftyIconType.View:
					return CraftyIconReference.View(reference, size);

				case CrossCraftyIconType.Link:
					return CraftyIconReference.LinkWith(reference, size);

				case CrossCraftyIconType.File:
					return CraftyIconReference.File(reference, size);

				case CrossCraftyIconType.Command:
					var commandVarName = reference;

					// A command needs its type in the second parameter; without it no reference is
					// built.
					var commandType = icon.GetParameterOrDefault(1);
					if (string.IsNullOrEmpty(commandType))
						return null;

					return CraftyIconReference.Icon(commandVarName, commandType, size);

				case CrossCraftyIconType.Field:
					var fieldVarName = reference;

					var fieldId = icon.GetParameterOrDefault(1);
					if (string.IsNullOrEmpty(fieldId))
						return null;

					return CraftyIconReference.Field(fieldVarName, fieldId, size);

				default:
					return null;
			}
		}

		/// <summary>
		/// Drops null icons first. After a package attempt that does not throw, the method returns
		/// without any per-icon pass, even for icons the package did not contain.
		/// </summary>
		public async Task EnsureAllAvailableAsync(
			IBackend backend,
			IEnumerable<CrossCraftyIcon> icons,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			var iconList = icons.NotNull().ToList();
			if (!iconList.Any())
				return;

			// Missing icons are downloaded as bundle
			if (iconList.Count >= BUNDLE_MIN_ICONS && _serverFeatureSet.CraftyIconPackageDownloading.IsAvailable)
			{
				try
				{
					var downloadBundle = await CreateMissingResourceBundleAsync(backend, iconList, cancellationToken);
					if (downloadBundle.Count > 0)
						await downloadBundle.DownloadAsync(ExecutePackagedDownloadAsync);

					return;
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (RequestCanceledException ex)
				{
					throw new OperationCanceledException(
						"Crafty icon package downloading has been canceled.", ex);
				}
				catch (Exception ex)
				{
					// Any other failure is only logged, and control falls through to download each
					// icon on its own.
					Logger.Error("Failed downloading Crafty icon package.", ex);
				}
			}

			// Icons are downloaded standalone if no package was downloaded
			foreach (var icon in iconList)
			{
				cancellationToken.ThrowIfCancellationRequested();
				await EnsureSingleAvailableAsync(backend, icon, cancellationToken);
			}
		}

		/// <summary>
		/// Does nothing for icons with no file. If the existence check throws, the file is treated
		/// as missing and downloaded.
		/// </summary>
		private async Task EnsureSingleAvailableAsync(IBackend backend, CrossCraftyIcon icon,
			CancellationToken cancellationToken)
		{
			var resourceIcon = Get(icon);
			if (resourceIcon == null)
				return;

			try
			{
				if (await resourceIcon.ExistsAsync())
					return;
			}
			catch
			{
				// pass through
			}

			await DownloadSingleAsync(backend, resourceIcon, cancellationToken);
		}

		#endregion

		#region Downloading

		/// <summary>
		/// Asynchronically creates CraftyIconResourceFileDownloadBundle.
		/// </summary>
		/// <returns>Task with the bundle result.</returns>
		/// <param name="backend">Backend.</param>
		/// <param name="icons">Crafty icons list.</param>
		/// <param name="cancellationToken">Optional cancellation token.</param>
		private async Task<CraftyIconResourceFileDownloadBundle> CreateMissingResourceBundleAsync(IBackend backend,
			IEnumerable<CrossCraftyIcon> icons,
			CancellationToken cancellationToken)
		{
			// This bundle is never registered in _bundles, so it is separate from the bundles
			// collected by DownloadBundledAsync.
			var downloadBundle = new CraftyIconResourceFileDownloadBundle(backend);

			using (var iconsEnumerator = icons.GetEnumerator())
			{
				CrossCraftyIcon icon;
				ICrossPlatformFile file;

				while (iconsEnumerator.MoveNext())
				{
					icon = iconsEnumerator.Current;
					cancellationToken.ThrowIfCancellationRequested();

					file = GetIconFile(icon);
					if (file == null)
						continue;

					// The path check runs before the storage call and skips icons that map to the
					// same file, such as duplicates with equal hash, type and size.
					if (!downloadBundle.ContainsFile(file) &&
						!await file.ExistsAsync())
					{
						var resourceFile = new CraftyIconResourceFile(icon, file, this);
						downloadBundle.Add(resourceFile);

						// Allow file be collected by GC
						file = null;
						icon = null;
					}
				}
			}

			return downloadBundle;
		}

		/// <summary>
		/// Asynchronically downloads the specified Crafty icon resource file.
		/// </summary>
		/// <returns>Task that holds a value indicating whether file was downloaded</returns>
		/// <param name="backend">Backend.</param>
		/// <param name="resourceFile">Crafty icon resource file.</param>
		/// <param name="cancellationToken">Optional cancellation token.</param>
		async Task<bool> ICraftyIconResourceFileDownloader.DownloadAsync(IBackend backend,
			ICraftyIconResourceFile resourceFile, CancellationToken cancellationToken)
		{
			// Bundle or download icon standalone (without bundle) depending on server settings
			return _serverFeatureSet.CraftyIconPackageDownloading.IsAvailable ?
				await DownloadBundledAsync(backend, resourceFile, cancellationToken) :
				await DownloadSingleAsync(backend, resourceFile, cancellationToken);
		}

		/// <summary>
		/// Asynchronically downloads the specified Crafty resource file without adding it to the download queue.
		/// </summary>
		/// <returns>Task that holds a value indicating whether file was downloaded</returns>
		/// <param name="backend">Backend.</param>
		/// <param name="resourceFile">Crafty icon resource file.</param>
		/// <param name="cancellationToken">Optional cancellation token.</param>
		private async Task<bool> DownloadSingleAsync(IBackend backend, ICraftyIconResourceFile resourceFile,
			CancellationToken cancellationToken)
		{
			// When the server does not offer single icon downloads, the method returns false
			// without touching the file.
			if (!_serverFeatureSet.CraftyIconDownloading.IsAvailable)
				return false;

			try
			{
				// wait if the same file is being downloaded
				await WaitForQueuedDownloadAsync(resourceFile);
				// Checked again after waiting, because the download waited on may have written
				// this file.
				if (await resourceFile.ExistsAsync())
					return true;

				// The task is registered right after it starts, so later callers for the same path
				// wait in WaitForQueuedDownloadAsync.
				var downloadTask = ExecuteSingleDownloadAsync(backend, resourceFile, cancellationToken);
				NotifyStartSingleDownload(resourceFile, downloadTask);

				try
				{
					await downloadTask;
					return true;
				}
				finally
				{
					// Unregistered in finally, so a failed download does not stay in the map and
					// block later attempts.
					NotifyFinishSingleDownload(resourceFile);
				}
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (RequestCanceledException ex)
			{
				throw new OperationCanceledException("Crafty icon downloading has been canceled.", ex);
			}
			catch (Exception ex)
			{
				// Failure is reported as false, while cancellation is rethrown above.
				Logger.Error($"Failed downloading Crafty {resourceFile.Icon.Type} icon to {resourceFile.StorageFilePath}", ex);
				return false;
			}
		}

		/// <summary>
		/// Returns at once when nothing is queued for the path. A fault in the awaited task is
		/// ignored, because the caller checks whether the file exists afterwards.
		/// </summary>
		private async Task WaitForQueuedDownloadAsync(ICraftyIconResourceFile resourceFile)
		{
			Task queuedResourceFileTask;

			lock (_singleQueueLock)
			{
				if (!_singleQueuedPaths.TryGetValue(resourceFile.StorageFilePath, out queuedResourceFileTask))
					return;
			}

			try
			{
				await queuedResourceFileTask;
			}
			catch (Exception)
			{
				// pass
			}
		}

		private void NotifyStartSingleDownload(ICraftyIconResourceFile resourceFile, Task task)
		{
			lock (_singleQueueLock)
				_singleQueuedPaths[resourceFile.StorageFilePath] = task;
		}

		private void NotifyFinishSingleDownload(ICraftyIconResourceFile resourceFile)
		{
			lock (_singleQueueLock)
				_singleQueuedPaths.Remove(resourceFile.StorageFilePath);
		}

		/// <summary>
		/// Asynchronously registers and runs a bundle of Crafty icon resource files.
		/// </summary>
		/// <remarks>
		/// If an icon being downloaded can't be bundled, it will be downloaded separately.
		/// </remarks>
		/// <returns>Task that holds a value indicating whether the resource file was downloaded.</returns>
		/// <param name="backend">Backend.</param>
		/// <param name="resourceFile">Crafty icon resource file.</param>
		/// <param name="cancellationToken">Optional cancellation token.</param>
		private async Task<bool> DownloadBundledAsync(IBackend backend, ICraftyIconResourceFile resourceFile,
			CancellationToken cancellationToken)
		{
			// The caller that creates the bundle owns it: it waits the collect window, unregisters
			// the bundle, then downloads it or aborts it. Callers that join only wait for it.
			// Either way each caller then checks its own file and falls back to a single download.
			// For example, three requests inside the window are below the minimum, so the bundle
			// is aborted and each of the three downloads alone.
			var isNewBundle = false;
			CraftyIconResourceFileDownloadBundle downloadBundle;

			lock (_bundleLock)
			{
				if (!_bundles.TryGetValue(backend, out downloadBundle))
				{
					isNewBundle = true;

					downloadBundle = new CraftyIconResourceFileDownloadBundle(backend);
					_bundles[backend] = downloadBundle;
				}

				// Adding the same path twice leaves one entry, but the second caller still waits
				// on this bundle.
				downloadBundle.Add(resourceFile);
			}

			if (isNewBundle)
			{
				try
				{
					// Cancellation during the delay goes to the outer catch, which aborts the
					// bundle; the check after this block then throws for the cancelled caller.
					await _crossDispatcher.DelayAsync(BundleCollectTime, cancellationToken);

					lock (_bundleLock)
						_bundles.Remove(backend);

					if (downloadBundle.Count >= BUNDLE_MIN_ICONS)
					{
						try
						{
							// The failure is logged and rethrown to the outer catch. There the
							// Abort has no effect, since DownloadAsync has already completed the
							// bundle, and the caller goes on to the single download fallback.
							await downloadBundle.DownloadAsync(ExecutePackagedDownloadAsync);
						}
						catch (Exception ex)
						{
							Logger.Error("Failed downloading multiple Crafty icons.", ex);
							throw;
						}
					}
					else
					{
						// Aborting wakes any joined callers, so each can fall back to downloading
						// alone.
						downloadBundle.Abort();
					}
				}
				catch
				{
					lock (_bundleLock)
					{
						CraftyIconResourceFileDownloadBundle registeredBundle;
						// The bundle is removed only if it is still this same instance; a newer
						// bundle registered by a later caller for this backend is left in place.
						if (_bundles.TryGetValue(backend, out registeredBundle) && registeredBundle == downloadBundle)
							_bundles.Remove(backend);
					}

					downloadBundle.Abort();
				}
			}
			else
			{
				// Wait until the bundle this download joined has finished or was aborted
				try
				{
					// Joined callers do not watch their token while waiting; cancellation is
					// checked once the wait ends.
					await downloadBundle.WaitAsync();
				}
				catch
				{
					// pass
				}
			}

			// Owners whose delay was cancelled end here, after the catch has already aborted the
			// bundle.
			cancellationToken.ThrowIfCancellationRequested();

			// The file was downloaded as part of a bundle
			if (await resourceFile.ExistsAsync())
				return true;

			// The file was not downloaded as part of a bundle
			return await DownloadSingleAsync(backend, resourceFile, cancellationToken);
		}

		/// <summary>
		/// Returns quietly when no reference can be built for the icon.
		/// </summary>
		private async Task ExecuteSingleDownloadAsync(IBackend backend, ICraftyIconResourceFile resourceFile,
			CancellationToken cancellationToken)
		{
			var iconReference = GetIconReference(resourceFile.Icon);
			if (iconReference == null)
				return;

			// The network fetch happens before taking the semaphore, so only the write itself is
			// serialized.
			var downloadTask = backend.GetCraftyIcon(iconReference, null, cancellationToken);
			var streamWithETag = await downloadTask;

			await _fileWriteSemaphore.WaitAsync(cancellationToken);

			try
			{
				try
				{
					// Another download may have written the file while this one was fetching. If
					// the check throws, the file is written anyway.
					if (await resourceFile.ExistsAsync())
						return;
				}
				catch
				{
					// pass through
				}

				// The response stream is disposed once the write finishes.
				using (var stream = streamWithETag.Stream)
					await resourceFile.WriteAsync(stream, cancellationToken);
			}
			finally
			{
				_fileWriteSemaphore.Release();
			}
		}

		/// <summary>
		/// Files with no reference are left out of the request. If the package has no stream,
		/// nothing is written, and callers find their files still missing.
		/// </summary>
		private async Task ExecutePackagedDownloadAsync(IBackend backend,
			IEnumerable<ICraftyIconResourceFile> resourceFiles, CancellationToken cancellationToken)
		{
			var resourceFileIconReferences = new Dictionary<ICraftyIconResourceFile, CraftyIconReference>();

			foreach (var resourceFile in resourceFiles)
			{
				var iconReference = GetIconReference(resourceFile.Icon);
				if (iconReference != null)
					resourceFileIconReferences[resourceFile] = iconReference;
			}

			CraftyIconPackage iconPackage = await backend.GetCraftyIconPackage(
				resourceFileIconReferences.Values, cancellationToken);

			if (iconPackage.Stream != null)
			{
				#region Download package file

				var zipFile = _storageItemRepository.GetTemporaryFile(
					"CraftyIcons.zip", default(ContentType));

				using (Stream httpStream = iconPackage.Stream)
					await zipFile.WriteStreamAsync(httpStream);

				#endregion

				try
				{
					// An empty package is skipped, and the finally below still deletes the
					// temporary file.
					if (await zipFile.GetSizeAsync() == 0)
						return;

					// The semaphore is held for the whole extraction, so single-file writes wait
					// until every entry has been handled.
					await _fileWriteSemaphore.WaitAsync(cancellationToken);

					try
					{
						await ExtractIconsAsync(zipFile, resourceFileIconReferences, iconPackage.FileMap,
							cancellationToken);
					}
					finally
					{
						_fileWriteSemaphore.Release();
					}
				}
				finally
				{
					// The temporary zip is deleted even when extraction fails or is cancelled.
					await zipFile.DeleteAsync();
				}
			}
		}

		/// <summary>
		/// The server's file map gives each reference its entry name. References with no map entry
		/// or no matching zip entry are skipped, and a failed write of one entry does not stop the
		/// others.
		/// </summary>
		private async Task ExtractIconsAsync(
			ICrossPlatformFile zipFile,
			IDictionary<ICraftyIconResourceFile, CraftyIconReference> resourceFileIconReferences,
			IReadOnlyDictionary<CraftyIconReference, string> iconFileMap,
			CancellationToken cancellationToken)
		{
			using (var zipFileStream = await zipFile.ReadStreamAsync())
			{
				// leaveOpen is true, so the stream stays owned by the surrounding using.
				var zipArchive = new ZipArchive(zipFileStream, ZipArchiveMode.Read, true);

				foreach (var kvp in resourceFileIconReferences)
				{
					cancellationToken.ThrowIfCancellationRequested();

					var resourceFile = kvp.Key;
					var iconReference = kvp.Value;
					string iconFileName;

					if (!iconFileMap.TryGetValue(iconReference, out iconFileName))
						continue;

					var zipEntry = zipArchive.GetEntry(iconFileName);
					if (zipEntry == null)
						continue;

					try
					{
						using (var zipEntryStream = zipEntry.Open())
							await resourceFile.WriteAsync(zipEntryStream, cancellationToken);
					}
					catch
					{
						// pass through, it's optional
					}
				}
			}
		}

		#endregion

		#region Nested types

		/// <summary>
		/// ExecutePackagedDownloadAsync fits this signature as a method group.
		/// </summary>
		private delegate Task CraftyIconResourceFileMultipleDownloader(
			IBackend backend,
			IReadOnlyList<ICraftyIconResourceFile> resourceFiles,
			CancellationToken cancellationToken);

		/// <summary>
		/// One shared download of several files. Its completion source is set to true after a
		/// download attempt, even a failed one, and to false by Abort; WaitAsync only awaits
		/// completion and does not read the value.
		/// </summary>
		private class CraftyIconResourceFileDownloadBundle
		{
			private readonly List<ICraftyIconResourceFile> _resourceFiles = new List<ICraftyIconResourceFile>();
			/// <summary>
			/// Paths already added, which keep Add free of duplicates and answer ContainsFile.
			/// </summary>
			private readonly HashSet<string> _addedFilePaths = new HashSet<string>();
			private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();

			private readonly IBackend _backend;

			public int Count => _resourceFiles.Count;

			public CraftyIconResourceFileDownloadBundle(IBackend backend)
			{
				_backend = backend;
			}

			/// <summary>
			/// DownloadBundledAsync calls this under _bundleLock, while
			/// CreateMissingResourceBundleAsync uses its own unshared bundle.
			/// </summary>
			public void Add(ICraftyIconResourceFile resourceFile)
			{
				if (_addedFilePaths.Contains(resourceFile.StorageFilePath))
					return;

				_resourceFiles.Add(resourceFile);
				_addedFilePaths.Add(resourceFile.StorageFilePath);
			}

			public bool ContainsFile(ICrossPlatformFile file)
			{
				return _addedFilePaths.Contains(file.Path);
			}

			public async Task WaitAsync()
			{
				await _taskCompletionSource.Task;
			}

			public async Task DownloadAsync(CraftyIconResourceFileMultipleDownloader downloader)
			{
				try
				{
					// Uses no token, so cancellation by any one caller cannot stop a download that
					// several callers share.
					await downloader(_backend, _resourceFiles, CancellationToken.None);
				}
				finally
				{
					// Completed in finally so waiters wake even on failure; TrySetResult makes a
					// later Abort have no effect.
					_taskCompletionSource.TrySetResult(true);
				}
			}

			public void Abort()
			{
				// Has no effect once the bundle has already completed.
				_taskCompletionSource.TrySetResult(false);
			}
		}

		#endregion
	}
}
