/*
 * Captures a business card photo through a dedicated activity once camera permission is granted,
 * and wraps success in a result object. CaptureAsync asks for permission, passes the target file's
 * path as an intent extra, awaits the activity's result and reads a boolean extra from it. Camera
 * availability is checked separately.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using VelreRa.Storage;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture;

namespace DorvaLin.Android.Core.Features.BusinessCard.Scanner.Capture
{
    public class BusinessCardCaptureService : IBusinessCardCaptureService
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public BusinessCardCaptureService(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        /// <summary>
        /// Checks only whether the device has a camera; permission is asked for only when
        /// capturing.
        /// </summary>
        public async Task<bool> IsAvailableAsync()
        {
            return await _deviceInfoProvider.HasCapabilityAsync(DeviceCapability.Camera);
        }

        public async Task<BusinessCardCaptureResult> CaptureAsync(ICrossPlatformFile targetFile)
        {
            // Without camera permission the activity is never started and the result is a failure.
            if (!await RequestPermissionAsync())
            {
                return new BusinessCardCaptureResult(false);
            }

            var intent = new Intent(Application.Context, typeof(BusinessCardCaptureActivity));
            // The activity gets only the file's path as a string extra, not the file object.
            intent.PutExtra(BusinessCardCaptureActivity.ExtraFilePath, targetFile.Path);

            // Awaits the started activity's result through the app's shared activity instance.
            var result = await AppActivity.Instance.StartActivityForResultAsync(intent);

            // A null result or a missing extra counts as failure; only an explicit true is
            // success.
            bool success = result?.GetBooleanExtra(BusinessCardCaptureActivity.ExtraCaptureSuccessful, false) == true;
            return new BusinessCardCaptureResult(success);
        }

        private async Task<bool> RequestPermissionAsync()
        {
            var permissionStatus = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            // Any status other than Granted counts as refused.
            return permissionStatus == PermissionStatus.Granted;
        }
    }
}
