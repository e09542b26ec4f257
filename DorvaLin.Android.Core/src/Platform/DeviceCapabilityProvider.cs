/*
 * Tells whether the device has a hardware capability by mapping the app's DeviceCapability value
 * to an Android system feature name and asking the package manager.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Base.Feature.DataProvider.DeviceCapabilities;

namespace DorvaLin.Android.Core.Platform
{
    public class DeviceCapabilityProvider : IDeviceCapabilityProvider
    {
        readonly Dictionary<DeviceCapability, string> _featureMap;

        /// <summary>
        /// Read from the application context on each use.
        /// </summary>
        PackageManager PackageManager => Application.Context.PackageManager;

        public bool IsCapableOf(DeviceCapability capability)
        {
            // Only Camera is mapped, so any other capability makes the dictionary indexer throw
            // KeyNotFoundException.
            return PackageManager.HasSystemFeature(_featureMap[capability]);
        }

        public DeviceCapabilityProvider()
        {
            // https://developer.android.com/reference/android/content/pm/PackageManager#FEATURE_CAMERA
            _featureMap = new Dictionary<DeviceCapability, string>
            {
                {DeviceCapability.Camera, PackageManager.FeatureCamera}
            };
        }
    }
}
