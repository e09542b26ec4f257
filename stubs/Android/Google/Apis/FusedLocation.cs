// Stand-in for Google Play services location (the fused location provider and location settings): the host has no
// location source, so a settings check fails with "settings change unavailable" and no location result arrives;
// location update requests are kept until removed.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using GmsTask = Android.Gms.Tasks.Task;

namespace Android.Gms.Common.Apis
{
    [Register("com/google/android/gms/common/api/ApiException", DoNotGenerateAcw = true)]
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(int statusCode, string message)
            : base(statusCode + ": " + message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    [Register("com/google/android/gms/common/api/ResolvableApiException", DoNotGenerateAcw = true)]
    public class ResolvableApiException : ApiException
    {
        public ResolvableApiException(int statusCode, string message)
            : base(statusCode, message)
        {
        }
    }
}

namespace Android.Gms.Location
{
    [Register("com/google/android/gms/location/LocationRequest", DoNotGenerateAcw = true)]
    public class LocationRequest : Java.Lang.Object
    {
        public long Interval { get; private set; }

        public long FastestInterval { get; private set; }

        public int NumUpdates { get; private set; } = int.MaxValue;

        public int Priority { get; private set; }

        /// <summary>
        /// The setters store any value as given, without the range checks the library makes, such
        /// as rejecting a negative interval.
        /// </summary>
        public LocationRequest SetInterval(long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            FastestInterval = millis;
            return this;
        }

        public LocationRequest SetNumUpdates(int numUpdates)
        {
            NumUpdates = numUpdates;
            return this;
        }

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }
    }

    [Register("com/google/android/gms/location/LocationResult", DoNotGenerateAcw = true)]
    public class LocationResult : Java.Lang.Object
    {
        /// <summary>
        /// Always null in this stub, whereas a result from the library carries at least one
        /// location.
        /// </summary>
        public Android.Locations.Location LastLocation { get; }
    }

    [Register("com/google/android/gms/location/LocationCallback", DoNotGenerateAcw = true)]
    public abstract class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result)
        {
        }
    }

    [Register("com/google/android/gms/location/LocationSettingsRequest", DoNotGenerateAcw = true)]
    public sealed class LocationSettingsRequest : Java.Lang.Object
    {
        readonly List<LocationRequest> _requests;

        LocationSettingsRequest(List<LocationRequest> requests)
        {
            _requests = requests;
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LocationRequest> _requests = new List<LocationRequest>();

            public Builder AddLocationRequest(LocationRequest request)
            {
                _requests.Add(request);
                return this;
            }

            public LocationSettingsRequest Build() => new LocationSettingsRequest(new List<LocationRequest>(_requests));
        }
    }

    [Register("com/google/android/gms/location/LocationSettingsStates", DoNotGenerateAcw = true)]
    public sealed class LocationSettingsStates : Java.Lang.Object
    {
        public bool IsGpsPresent { get; }

        public bool IsGpsUsable { get; }

        public bool IsNetworkLocationPresent { get; }

        public bool IsNetworkLocationUsable { get; }
    }

    [Register("com/google/android/gms/location/LocationSettingsResponse", DoNotGenerateAcw = true)]
    public sealed class LocationSettingsResponse : Java.Lang.Object
    {
        public LocationSettingsStates LocationSettingsStates { get; }
    }

    [Register("com/google/android/gms/location/SettingsClient", DoNotGenerateAcw = true)]
    public sealed class SettingsClient : Java.Lang.Object
    {
        // LocationSettingsStatusCodes.SETTINGS_CHANGE_UNAVAILABLE: no location source that a settings change could enable.
        public const int SettingsChangeUnavailable = 8502;

        internal SettingsClient()
        {
        }

        public GmsTask CheckLocationSettings(LocationSettingsRequest request)
        {
            // The request is ignored and the check fails at once with an ApiException, never the
            // ResolvableApiException the library gives when the user could change the settings.
            return GmsTask.FromException(new Android.Gms.Common.Apis.ApiException(SettingsChangeUnavailable, "Location settings are not satisfied and cannot be changed."));
        }
    }

    [Register("com/google/android/gms/location/FusedLocationProviderClient", DoNotGenerateAcw = true)]
    public sealed class FusedLocationProviderClient : Java.Lang.Object
    {
        readonly List<LocationCallback> _callbacks = new List<LocationCallback>();

        internal FusedLocationProviderClient()
        {
        }

        /// <summary>
        /// The request and looper are ignored and the callback is only recorded, so
        /// OnLocationResult is never called, unlike the library, which delivers locations to it on
        /// the looper.
        /// </summary>
        public System.Threading.Tasks.Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper)
        {
            if (!_callbacks.Contains(callback))
            {
                _callbacks.Add(callback);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public GmsTask RemoveLocationUpdates(LocationCallback callback)
        {
            _callbacks.Remove(callback);
            return GmsTask.FromResult(null);
        }
    }

    public static class LocationServices
    {
        static readonly FusedLocationProviderClient _fusedLocationProviderClient = new FusedLocationProviderClient();
        static readonly SettingsClient _settingsClient = new SettingsClient();

        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => _fusedLocationProviderClient;

        public static SettingsClient GetSettingsClient(Android.App.Activity activity) => _settingsClient;
    }
}
