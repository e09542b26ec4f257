/*
 * Checks a login against checklogin, with attributes asking for a client-specific product key that
 * has the client version attached.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("checklogin")]
    [UsesClientSpecificProductKey]
    [AttachesClientVersionToProductKey]
    public class LoginRestCall : XrmRestCall
    {
        public LoginRestCall() { }
    }
}
