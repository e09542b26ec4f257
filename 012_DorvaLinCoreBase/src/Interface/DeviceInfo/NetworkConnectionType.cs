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
    }
}
