/*
 * Registers a device for push notifications with a POST on interface v7.0. The framework, device
 * name, device ID and token are all sent as query parameters.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls.PushNotifications
{
    [HttpMethodPost]
    [RestPath("pushnotification")]
    [RestServerInterfaceVersion("v7.0")]
    [QueryParameter("framework", "{Framework}")]
    [QueryParameter("deviceName", "{DeviceName}")]
    [QueryParameter("deviceId", "{DeviceId}")]
    [QueryParameter("token", "{Token}")]
    public class RegisterPushNotificationsRestCall : XrmRestCall
    {
        /// <summary>
        /// Each property name must match a {…} placeholder in the QueryParameter attributes above,
        /// or that value will not be filled in.
        /// </summary>
        public string Framework { get; }
        public string DeviceName { get; }
        public string DeviceId { get; }

        public string Token { get; }

        public RegisterPushNotificationsRestCall(string framework, string deviceName, string deviceId, string token)
        {
            Framework = framework;
            DeviceName = deviceName;
            DeviceId = deviceId;
            Token = token;
        }
    }
}
