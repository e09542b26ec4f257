using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace DorvaLin.Android.Core.Util
{
    /// <summary>
    /// Checks a runtime permission and asks the user for it when it is not granted yet.
    /// </summary>
    public static class PermissionUtils
    {
        private const string PostNotificationsPermission = "android.permission.POST_NOTIFICATIONS";
        private const int NotificationPermissionRequestCode = 4711;

        public static Task<bool> CheckAndRequestCameraPermissionAsync()
        {
            return CheckAndRequestAsync<CameraPermission>();
        }

        public static Task<bool> CheckAndRequestFilePickingPermissionAsync()
        {
            return CheckAndRequestAsync<StoragePermission>();
        }

        /// <summary>
        /// Notifications need a runtime permission from Android 13 on. When it is missing, the system asks the user;
        /// the answer arrives later, so false is returned for now.
        /// </summary>
        public static Task<bool> CheckAndRequestNotificationPermissionAsync()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu ||
                ContextCompat.CheckSelfPermission(Application.Context, PostNotificationsPermission) == Permission.Granted)
            {
                return Task.FromResult(true);
            }

            var activity = CrossCurrentActivity.Current.Activity;
            if (activity != null)
            {
                ActivityCompat.RequestPermissions(activity, new[] { PostNotificationsPermission }, NotificationPermissionRequestCode);
            }
            return Task.FromResult(false);
        }

        private static async Task<bool> CheckAndRequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await CrossPermissions.Current.RequestPermissionAsync<TPermission>();
            }
            return status == PermissionStatus.Granted;
        }
    }
}
