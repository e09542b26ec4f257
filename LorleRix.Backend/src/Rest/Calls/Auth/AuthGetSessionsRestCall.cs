/*
 * GET call whose assembled path is "v2/sessions" and whose response type is an AuthSessionInfo
 * array.
 */
using LorleRix.DomainEntity.Auth;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.Auth
{
    [HttpMethodGet]
    [RestPath("sessions")]
    public class AuthGetSessionsRestCall : AuthRestCall<AuthSessionInfo[]>
    {
    }
}
