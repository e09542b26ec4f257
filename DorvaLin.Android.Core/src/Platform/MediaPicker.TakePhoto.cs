using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Service.MediaPicking;
using Application = Android.App.Application;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// Taking a photo: the camera app writes the picture into a file of the app's own (handed over as a content
    /// URI), which is then named after the time it was taken.
    /// </summary>
    public partial class MediaPicker
    {
        private const string PhotoExtension = "jpg";

        /// <summary>
        /// Returns null when there is no camera, the camera permission was refused or no picture was taken.
        /// </summary>
        public async Task<IMediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!CanTakePhoto || await PermissionUtils.CheckAndRequestCameraPermissionAsync() == false)
            {
                return null;
            }

            var photoFile = _storageItemRepository.FilePickerFolder.GetFile($"{System.Guid.NewGuid():N}.{PhotoExtension}");
            var photoUri = _storageContentProvider.CreateUri(photoFile);

            var intent = new Intent(MediaStore.ActionImageCapture);
            intent.PutExtra(MediaStore.ExtraOutput, photoUri);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission | ActivityFlags.GrantReadUriPermission);

            // Camera apps that write to the given output often return no data, so the file tells whether a picture
            // was taken.
            await AppActivity.Instance.StartActivityForResultAsync(intent);

            if (!await photoFile.ExistsAsync() || await photoFile.GetSizeAsync() == 0)
            {
                if (await photoFile.ExistsAsync())
                {
                    await photoFile.DeleteAsync();
                }

                return null;
            }

            await RenameFileAsync(photoFile, "IMG_" + _dateTimeInfoProvider.Now.ToString("yyyyMMdd_HHmmss"), PhotoExtension);

            return new MediaFile(photoFile.Path, "image/jpeg", () => photoFile.ReadStreamAsync());
        }
    }
}
