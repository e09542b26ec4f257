/*
 * Sends DELETE to "v2/sessions" through the non-generic AuthRestCall base.
 */
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.Auth
{
    [HttpMethodDelete]
    [RestPath("sessions")]
    public class AuthLogoffAllSessionsRestCall : AuthRestCall
    {
    }
}
