/*
 * Posts an email address, an iCalendar command and an iCalendar source to type/appointment/ical on
 * interface v6.0, and returns a GUID taken from the response.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/appointment/ical")]
    [RestServerInterfaceVersion("v6.0")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]

    public class InvitationmanagementRestCall : XrmRestCall<GUID>
    {
        public InvitationManagementRequest Request { get; set; }

        public JObject PostBody => GeneratePostBody();

        public InvitationmanagementRestCall(InvitationManagementRequest request)
        {
            Request = request;
        }

        /// <summary>
        /// The body keys are emailAddress, icscommand and icalsource. They are read from Request on
        /// each access, and since Request is settable, a replaced request changes the body.
        /// </summary>
        private JObject GeneratePostBody()
        {
            return new JObject
            {
                {"emailAddress", Request.EmailAddress },
                {"icscommand", Request.ICsCommand},
                {"icalsource", Request.ICalSource}
            };
        }

        /// <summary>
        /// The GUID is read from the response location for the appointment object type, not from
        /// the body.
        /// </summary>
        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            restResponse.Entity = ReadDataObjectGuidFromResponseLocation(httpResponse, "appointment");
            return Task.CompletedTask;
        }
    }
}
