// Stand-in for the Android host API: android.location. The host has no GPS or network location provider, so every
// provider is disabled and no location update ever arrives; requests and removals of listeners are kept as on Android.
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    [Register("android/location/Location", DoNotGenerateAcw = true)]
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public float Accuracy { get; set; }
    }

    [Register("android/location/LocationListener", "", "Android.Locations.ILocationListenerInvoker")]
    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    [Register("android/location/LocationManager", DoNotGenerateAcw = true)]
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        readonly List<ILocationListener> _listeners = new List<ILocationListener>();

        internal LocationManager()
        {
        }

        public bool IsProviderEnabled(string provider) => false;

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            _listeners.Remove(listener);
        }
    }
}
