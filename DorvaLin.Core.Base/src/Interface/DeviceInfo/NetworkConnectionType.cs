#pragma warning disable 1591 // Missing XML-comment

namespace DorvaLin.Core.Base.Interface.DeviceInfo
{
    /// <summary>
    /// Describes the available network connection types and serves
    /// the <see cref="IDeviceInfoProvider.NetworkConnectionType"/> property as type.
    /// </summary>
    public enum NetworkConnectionType
    {
        /// <summary>
        /// The order None, Mobile, WiFi, Cable sets the ranking used by IsNetworkConnectionAtLeast.
        /// </summary>
        None,
        Mobile,
        WiFi,
        Cable,

        /// <summary>
        /// Other names for the same ranks, as the platform providers and callers use them.
        /// </summary>
        Unknown = None,
        NotAvailable = None,
        Cellular = Mobile,
        TwoG = Mobile,
        Wwan = Mobile,
        Wifi = WiFi,
        Wlan = WiFi,
        Unmetered = WiFi,
        Ethernet = Cable,
    }
}
