using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// Gives access to the device location and to the location settings.
    /// </summary>
    public interface IGeoLocationService
    {
		Task<GeoLocation> GetGeoLocation();

        /// <summary>
        /// Check synchronously if we are able to get a geo location on this device
        /// Hardware available + enabled + already user approved
        /// </summary>
        bool DeviceCanGetLocation();

        /// <summary>
        /// The async check, which can take longer than the synchronous DeviceCanGetLocation.
        /// </summary>
        Task<bool> GeoLocationServiceAvailableAsync();

        void StopGeoLocationService();

        void OpenGeoLocationDeviceSettings();

        /// <summary>
        /// True when the operating system asks the user for location permission itself.
        /// </summary>
        bool AskUserForGpsPermissionIsHandledBySystem { get; }

        /// <summary>
        /// Settable, so the caller can record that the user was asked and not ask again.
        /// </summary>
        bool AlreadyAskedUserToEnableGps { get; set;  }
     }
}
