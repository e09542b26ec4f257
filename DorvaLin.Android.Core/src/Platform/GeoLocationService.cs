/*
 * Gets device locations from the Android LocationManager, using only the GPS provider and with
 * this object as the location listener. GetGeoLocation returns null when the GPS provider is
 * disabled. Otherwise it registers for updates and awaits a TaskCompletionSource that
 * OnLocationChanged completes and clears under a static lock. Registration stays active after a
 * result until StopGeoLocationService removes the listener.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Provider;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Android.Core.Platform
{
    public class GeoLocationService : Java.Lang.Object, IGeoLocationService, ILocationListener
    {
        static readonly object s_geoLocationTaskLock = new object();
        
        TaskCompletionSource<GeoLocation> _geoLocationTaskCompletionSource;
        readonly LocationManager _locationManager;

        Context ApplicationContext => global::Android.App.Application.Context;

        /// <summary>
        /// A single instance is returned for every result and rewritten by each update, so a caller
        /// holding an earlier result sees later coordinates and accuracy.
        /// </summary>
        readonly GeoLocation _geoLocation = new GeoLocation();

        public GeoLocationService()
        {
            _locationManager = (LocationManager)ApplicationContext.GetSystemService(Context.LocationService);
        }

        public bool DeviceCanGetLocation()
        {
            return ApplicationContext.PackageManager.HasSystemFeature(PackageManager.FeatureLocation);
        }

        public bool AskUserForGpsPermissionIsHandledBySystem => Build.VERSION.SdkInt >= BuildVersionCodes.M;

        public bool AlreadyAskedUserToEnableGps { get; set; }

        public async Task<GeoLocation> GetGeoLocation()
        {
            var available = await GeoLocationServiceAvailableAsync();

            if (!available)
            {
                return null;
            }
            
            // Zero minimum time and zero minimum distance deliver every GPS fix to
            // OnLocationChanged.
            _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 0, 0, this);

            // The lock lets concurrent callers share one pending source and keeps its creation
            // from interleaving with the listener's complete-and-clear step.
            lock (s_geoLocationTaskLock)
            {
                if (_geoLocationTaskCompletionSource == null)
                {
                    _geoLocationTaskCompletionSource = new TaskCompletionSource<GeoLocation>();
                }
            }

            return await _geoLocationTaskCompletionSource.Task;
        }

        public Task<bool> GeoLocationServiceAvailableAsync()
        {
            var gpsEnabled = _locationManager.IsProviderEnabled(LocationManager.GpsProvider);

            return Task.FromResult(gpsEnabled);
        }

        public void OpenGeoLocationDeviceSettings()
        {
            var intent = new Intent(Settings.ActionLocationSourceSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            ApplicationContext.StartActivity(intent);
        }

        public void StopGeoLocationService()
        {
            _locationManager.RemoveUpdates(this);
        }

        public void OnLocationChanged(Location location)
        {
            _geoLocation.Latitude = location.Latitude;
            _geoLocation.Longitude = location.Longitude;
            _geoLocation.Accuracy = location.Accuracy;
            
            // Updates with nothing pending only refresh _geoLocation; clearing after SetResult
            // makes the next GetGeoLocation create a new source.
            lock (s_geoLocationTaskLock)
            {
                if (_geoLocationTaskCompletionSource == null)
                {
                    return;
                }

                _geoLocationTaskCompletionSource.SetResult(_geoLocation);
                _geoLocationTaskCompletionSource = null;
            }
        }

        /// <summary>
        /// Provider state changes are ignored; availability is checked only when GetGeoLocation
        /// starts.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }
    }
}
