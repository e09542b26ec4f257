/*
 * Gets a single device location from the Google Play services fused provider and checks whether
 * location settings allow it. GetGeoLocation keeps one pending TaskCompletionSource in a field and
 * asks for location permission on Android 6.0 and later. It registers a one-update request whose
 * result reaches that source through ProximitySearchLocationCallback and OnLocationResult, then
 * waits up to two minutes. Callers that arrive while a request is pending await the same task
 * instead of starting another. StopGeoLocationService removes the callback from the client.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Gms.Extensions;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using Android.Provider;
using VelreRa.Extensions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DorvaLin.Android.Core.Activities;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Android.Core.Platform
{
    public class FusedLocationProviderService : IGeoLocationService
    {
        /// <summary>
        /// Non-null only while a request is pending; it is the shared state that OnLocationResult
        /// completes and GetGeoLocation clears.
        /// </summary>
        TaskCompletionSource<GeoLocation> _geoLocationTaskCompletionSource;
        ProximitySearchLocationCallback _locationCallback;
        FusedLocationProviderClient _fusedLocationProviderClient;
        LocationSettingsRequest _locationSettingsRequest;
        readonly LocationRequest _locationRequest;

        Context ApplicationContext => global::Android.App.Application.Context;

        /// <summary>
        /// Runtime permission prompts exist from API 23 (Android 6.0); earlier versions grant
        /// location at install, so the prompt is skipped there.
        /// </summary>
        bool NeedToAskUserForPermission => Build.VERSION.SdkInt >= BuildVersionCodes.M;

        public FusedLocationProviderService()
        {
            // One request with a 10-second interval and a 5-second fastest interval;
            // SetNumUpdates(1) ends the request after the first delivered location.
            _locationRequest = new LocationRequest()
                .SetInterval(10000)
                .SetFastestInterval(5000)
                .SetNumUpdates(1)
                .SetPriority(102);
        }

        public bool AskUserForGpsPermissionIsHandledBySystem => Build.VERSION.SdkInt >= BuildVersionCodes.M;

        public bool AlreadyAskedUserToEnableGps { get; set; }

        public async Task<GeoLocation> GetGeoLocation()
        {
            // A concurrent caller shares the first caller's outcome, including the null result the
            // first caller sets on timeout.
            if (_geoLocationTaskCompletionSource != null)
            {
                return await _geoLocationTaskCompletionSource.Task;
            }
            
            if (NeedToAskUserForPermission)
            {
                var hasPermission = await AskUserForPermission();

                if (!hasPermission)
                {
                    return null;
                }
            }

            // The callback and its handler are created once and reused, so OnLocationResult is
            // never subscribed twice across calls.
            if (_locationCallback == null)
            {
                _locationCallback = new ProximitySearchLocationCallback();
                _locationCallback.LocationUpdated += OnLocationResult;
            }

            if (_fusedLocationProviderClient == null)
            {
                _fusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(ApplicationContext);
            }
            
            // The registration task is not awaited; the location arrives later on the main looper
            // through the callback.
            _fusedLocationProviderClient.RequestLocationUpdatesAsync(_locationRequest, _locationCallback, Looper.MainLooper).Forget();

            _geoLocationTaskCompletionSource = new TaskCompletionSource<GeoLocation>();

            // Waits at most two minutes; on timeout the result is null and the pending source is
            // completed with that result and cleared so the next call starts fresh.
            await Task.WhenAny(_geoLocationTaskCompletionSource.Task, Task.Delay(TimeSpan.FromMinutes(2)));

            var result = _geoLocationTaskCompletionSource.Task.IsCompleted ? _geoLocationTaskCompletionSource.Task.Result : null;

            _geoLocationTaskCompletionSource.TrySetResult(result);

            _geoLocationTaskCompletionSource = null;

            return result;
        }

        void OnLocationResult(object sender, Location location)
        {
            var geolocation = new GeoLocation
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
            };

            // With no request pending, the update is dropped by the null-conditional call.
            _geoLocationTaskCompletionSource?.SetResult(geolocation);
        }
        
        LocationSettingsRequest GetLocationSettingsRequest()
        {
            var builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(_locationRequest);
            
            return builder.Build();
        }

        /// <summary>
        /// Checks the current status first, so a user who already granted permission is not
        /// prompted again; otherwise the prompt's answer decides.
        /// </summary>
        async Task<bool> AskUserForPermission()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();

            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            return await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>() == PermissionStatus.Granted;
        }

        public async Task<bool> GeoLocationServiceAvailableAsync()
        {
            // The settings request is built once from the same LocationRequest and cached for
            // later checks.
            if (_locationSettingsRequest == null)
            {
                _locationSettingsRequest = GetLocationSettingsRequest();
            }
            
            SettingsClient client = LocationServices.GetSettingsClient(AppActivity.Instance);
            LocationSettingsResponse locationSettingsResponse = null;

            try
            {
                var x = await client.CheckLocationSettings(_locationSettingsRequest);
                locationSettingsResponse = (LocationSettingsResponse)x;
            }
            catch (ApiException e)
            {
                // Both branches return false, so a resolvable settings problem is reported the
                // same way as any other API failure: location is unavailable.
                if (e is ResolvableApiException)
                {
                    return false;
                }
                else
                {
                    return false;
                }
            }

            // Location counts as usable when GPS is present and usable, or when network location
            // is present and usable. && binds tighter than ||, so the second pair groups correctly
            // without parentheses. Example: with GPS switched off but network location on, the
            // result is still true.
            return locationSettingsResponse?.LocationSettingsStates != null &&
                   // isLocationUsable
                   ((locationSettingsResponse.LocationSettingsStates.IsGpsPresent &&
                     locationSettingsResponse.LocationSettingsStates.IsGpsUsable) ||
                    locationSettingsResponse.LocationSettingsStates.IsNetworkLocationPresent &&
                    locationSettingsResponse.LocationSettingsStates.IsNetworkLocationUsable);
        }

        public void StopGeoLocationService()
        {
            _fusedLocationProviderClient?.RemoveLocationUpdates(_locationCallback);
        }

        public void OpenGeoLocationDeviceSettings()
        {
            var intent = new Intent(Settings.ActionLocationSourceSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            // NewTask is required because the activity is started from the application context,
            // not from an activity.
            ApplicationContext.StartActivity(intent);
        }

        public bool DeviceCanGetLocation()
        {
            return ApplicationContext.PackageManager.HasSystemFeature(PackageManager.FeatureLocation);
        }
    }

    class ProximitySearchLocationCallback : LocationCallback
    {
        public EventHandler<Location> LocationUpdated;

        public override void OnLocationResult(LocationResult result)
        {
            base.OnLocationResult(result);
            // Only the most recent location in the result batch is forwarded.
            LocationUpdated?.Invoke(this, result.LastLocation);
        }
    }
}
