/*
 * Removes a push-notification registration with a DELETE on interface v7.0, identified only by
 * framework and token, which are sent as query parameters from the matching properties.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls.PushNotifications
{
    [HttpMethodDelete]
    [RestPath("pushnotification")]
    [RestServerInterfaceVersion("v7.0")]
    [QueryParameter("framework", "{Framework}")]
    [QueryParameter("token", "{Token}")]
    public class UnregisterPushNotificationsRestCall : XrmRestCall
    {
        public string Framework { get; }

        public string Token { get; }

        public UnregisterPushNotificationsRestCall(string framework, string token)
        {
            Framework = framework;
            Token = token;
        }
    }
}
