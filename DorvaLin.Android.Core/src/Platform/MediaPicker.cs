/*
 * Lets the user pick one or more images through the AndroidX visual media picker and exposes each
 * chosen item as a media file read through the content resolver. PickPhotoAsync and
 * PickPhotosAsync share PickAsync. It asks for file-picking permission only when the system photo
 * picker is unavailable, launches the matching picker contract through the app activity, and maps
 * the returned intent's URIs to media files. Camera availability comes from the package manager's
 * camera feature, and a rename helper finds a free file name by appending a counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using VelreRa.Storage;
using VelreRa.Util;
using Java.Lang;
using DorvaLin.Core.DSL.ViewModel.Service.MediaPicking;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Storage.Files;
using ActivityResultContracts = AndroidX.Activity.Result.Contract.ActivityResultContracts;
using Application = Android.App.Application;
using Path = System.IO.Path;

namespace DorvaLin.Android.Core.Platform
{
    public partial class MediaPicker : IMediaPicker
    {
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IStorageContentProvider _storageContentProvider;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public bool InUse { get; set; }

        public MediaPicker(IStorageItemRepository storageItemRepository, IStorageContentProvider storageContentProvider, IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _storageItemRepository = storageItemRepository;
            _storageContentProvider = storageContentProvider;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        public bool CanPickPhoto => true;

        public async Task<IMediaFile?> PickPhotoAsync(PickMediaOptions? options = null)
        {
            // An empty selection gives null.
            return (await PickAsync(allowMultipleSelection: false)).FirstOrDefault();
        }

        public async Task<IEnumerable<IMediaFile>> PickPhotosAsync(PickMediaOptions? options = null)
        {
            // ToArray materialises the lazy mapping once, so enumerating the result again does not
            // rerun CreateMediaFile.
            return (await PickAsync(allowMultipleSelection: true)).ToArray();
        }

        private async Task<IEnumerable<IMediaFile>> PickAsync(bool allowMultipleSelection)
        {
            // Permission is only requested on the fallback path. A refusal returns an empty list
            // instead of throwing.
            if (!global::AndroidX.Activity.Result.Contract.ActivityResultContracts.PickVisualMedia.InvokeIsPhotoPickerAvailable(Application.Context))
            {
                if (await PermissionUtils.CheckAndRequestFilePickingPermissionAsync() == false)
                {
                    return Array.Empty<IMediaFile>();
                }
            }

            // Both contracts take this same request, which limits the picker to images.
            var request = new PickVisualMediaRequest.Builder()
                .SetMediaType(ActivityResultContracts.PickVisualMedia.ImageOnly.Instance)
                .Build();

            ActivityResultContract contract = (allowMultipleSelection == false)
                ? new ActivityResultContracts.PickVisualMedia()
                : new ActivityResultContracts.PickMultipleVisualMedia();
            
            var intent = contract.CreateIntent(Application.Context, request);
            var result = await AppActivity.Instance.StartActivityForResultAsync(intent);

            return GetUrisFromResultIntent(result).Select(CreateMediaFile);
        }

        /// <summary>
        /// A single pick arrives in Data and ends the sequence. A multiple pick arrives in
        /// ClipData, where items without a URI are skipped. A null intent yields nothing.
        /// </summary>
        private IEnumerable<global::Android.Net.Uri?> GetUrisFromResultIntent(Intent? intent)
        {
            if (intent == null)
            {
                yield break;
            }

            var uri = intent.Data;
            if (uri != null)
            {
                yield return uri;
                yield break;
            }

            var uris = intent.ClipData;
            if (uris == null)
            {
                yield break;
            }

            for (int i = 0; i < uris.ItemCount; i++)
            {
                var item = uris.GetItemAt(i);
                if (item?.Uri != null)
                {
                    yield return item.Uri;
                }
            }
        }

        /// <summary>
        /// The MIME type is resolved now, but the stream is opened only when the returned file's
        /// opener delegate runs. uri.Path serves as the file's path.
        /// </summary>
        private IMediaFile CreateMediaFile(global::Android.Net.Uri uri)
        {
            var contentResolver = Application.Context.ContentResolver;
            var mimeType = contentResolver?.GetType(uri);

            return new MediaFile(uri.Path!, mimeType, () => contentResolver?.OpenInputStream(uri));
        }

        /// <summary>
        /// FeatureCameraAny counts a camera facing either way, so a device with only a front camera
        /// still reports true.
        /// </summary>
        private bool CanTakePhoto => Application.Context.PackageManager?.HasSystemFeature(PackageManager.FeatureCameraAny) == true;

        public Task<bool> CanTakePhotoAsync()
        {
            return Task.FromResult(CanTakePhoto);
        }

        private async Task RenameFileAsync(VelreRa.Storage.ICrossPlatformFile file, string baseFilename, string extension)
        {
            // Tries baseFilename.extension first, then baseFilename_1.extension,
            // baseFilename_2.extension and so on until no file has that name. For example, with
            // photo.jpg and photo_1.jpg taken, the file becomes photo_2.jpg.
            var newFilename = $"{baseFilename}.{extension}";
            int counter = 0;

            while (true)
            {
                var targetFile = file.Folder.GetFile(newFilename);

                try
                {
                    // Make sure there is no file with targetFilePath.
                    if (!await targetFile.ExistsAsync())
                    {
                        await file.RenameAsync(newFilename);
                        break;
                    }
                }
                catch
                {
                    // Any error from the existence check or the rename ends the loop without
                    // further attempts.
                    break;
                }

                counter++;
                newFilename = $"{baseFilename}_{counter}.{extension}";
            }
        }
    }
}
