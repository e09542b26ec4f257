/*
 * Sends DELETE to "v2/sessions/{SessionId}"; for example, SessionId "abc" yields
 * "v2/sessions/abc".
 */
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.Auth
{
    [HttpMethodDelete]
    [RestPath("sessions/{SessionId}")]
    public class AuthLogoffSessionRestCall : AuthRestCall
    {
        public string SessionId { get; }

        public AuthLogoffSessionRestCall(string sessionId)
        {
            SessionId = sessionId;
        }
    }
}
