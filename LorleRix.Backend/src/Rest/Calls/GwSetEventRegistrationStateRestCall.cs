/*
 * Sets an event registration's state by posting a JSON body of the form {"state": value} to
 * type/registration/{RegistrationGuid}/state.
 */
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/registration/{RegistrationGuid}/state")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]

    public sealed class GwSetEventRegistrationStateRestCall : XrmRestCall
    {
        public string RegistrationGuid { get; }

        public JObject PostBody { get; }

        public GwSetEventRegistrationStateRestCall(GUID registrationGuid, string registrationState)
        {
            // The GUID is stored as a string to fill the {RegistrationGuid} path placeholder.
            RegistrationGuid = registrationGuid.ToString();
            PostBody = new JObject {["state"] = registrationState};
        }
    }
}
