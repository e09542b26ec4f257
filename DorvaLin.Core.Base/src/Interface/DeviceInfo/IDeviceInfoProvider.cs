using System.Threading.Tasks;

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    public interface IDeviceInfoProvider
    {
        /// <summary>
        /// Returns an unique platform depended device id
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// Returns the device name
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Returns information about the device model
        /// </summary>
        string DeviceModel { get; }

        /// <summary>
        /// Returns the display resolution scale
        /// </summary>
        DisplayResolutionClass GetDisplayResolutionScale();

        /// <summary>
        /// Returns true, if the device is a phone, otherwise false
        /// </summary>
        bool IsPhoneDevice { get; }

        /// <summary> 
        /// Gets the device language localization code (eg 'en_US'). 
        /// </summary> 
        string DeviceLanguage { get; }

        /// <summary>
        /// Culture used for formatting numbers and dates; DeviceLanguage gives the language code.
        /// </summary>
        IDeviceCulture FormatCulture { get; }

        /// <summary>
        /// Checks whether the device has a certain hardware capability.
        /// </summary>
        /// <param name="deviceCapability">The hardware capability to check.</param>
        /// <returns>True if the device supports the capability, yields false otherwise.</returns>
        Task<bool> HasCapabilityAsync(DeviceCapability deviceCapability);

        /// <summary>
        /// Gets the currently utilized network connection type.
        /// </summary>
        NetworkConnectionType NetworkConnectionType { get; }

        /// <summary>
        /// Returns true, if the device has a network connection, otherwise false
        /// </summary>
        bool NetworkConnectionAvailable { get; }

        /// <summary>
        /// Returns true, if the device has a connection to the server, otherwise false
        /// </summary>
        bool ConnectionToTheServerAvailable { get; }

        /// <summary>
        /// Returns true, if the device has a network connection type of a certain or higher quality available
        /// </summary>
        /// <param name="networkConnectionType">The network connection type to check.</param>
        bool IsNetworkConnectionAtLeast(NetworkConnectionType networkConnectionType);

        /// <summary>
        /// Returns true, if the device has a mobile network connection available or true, if the setting
        /// for data transfer via internet provider shouldn't stop any communication and It can be assumed that a mobile network connection is available
        /// </summary>
        bool IsMobileNetworkSupported { get; }

        /// <summary>
        /// Occurs, when the connection state to the server has changed.
        /// </summary>
        event System.EventHandler<ServerConnectionStateChangedEventArgs> ServerConnectionStateChanged;

        /// <summary>
        /// Occurs when the network connection type has changed.
        /// </summary>
        event System.EventHandler<NetworkConnectionTypeChangedEventArgs> NetworkConnectionTypeChanged;

        /// <summary>
        /// If enabled, logs the network state.
        /// </summary>
        void LogNetworkState();
    }
}
