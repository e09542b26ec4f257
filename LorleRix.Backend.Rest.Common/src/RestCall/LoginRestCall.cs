using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    /// <summary>
    /// Login runs before a connection exists, so no server interface version is set, and the path
    /// is absolute.
    /// </summary>
    [UsesDeviceSpecificProductKey]
    [AttachesClientVersionToProductKey]
    [RestPath("/checklogin")] // note: at this point, we can't connect yet and thus don't know the server interface version
    [QueryParameter("deviceid", "{DeviceId}")]
    public class LoginRestCall : XrmRestCall
    {
        public string DeviceId { get; }

        /// <summary>
        /// The device ID defaults to an empty string, which still sends an empty "deviceid"
        /// parameter.
        /// </summary>
        public LoginRestCall(string deviceId = "")
        {
            DeviceId = deviceId;
        }
    }
}
