// Stand-in for Plugin.Permissions: this host has no device permissions to grant, so every check and request answers Denied,
// but for the camera and the files while the host has picked a file (Android.App.OtherApps): the user allows them for it,
// and for those that a caller (a test) puts in Granted.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
    }

    public class CameraPermission : BasePermission
    {
    }

    public class ContactsPermission : BasePermission
    {
    }

    public class LocationWhenInUsePermission : BasePermission
    {
    }

    public class StoragePermission : BasePermission
    {
    }

    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public static readonly System.Collections.Generic.HashSet<System.Type> Granted = new System.Collections.Generic.HashSet<System.Type>();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            return Task.FromResult(Granted.Contains(typeof(T)) || (typeof(T) == typeof(CameraPermission) || typeof(T) == typeof(StoragePermission)) && global::Android.App.OtherApps.Picked != null
                ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            return CheckPermissionStatusAsync<T>();
        }

        /// <summary>No request is ever sent to the system here, so no result is awaited.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
