/*
 * Posts an appointment's iCal data for invitation handling and returns the GUID of the appointment
 * the server names. The JSON body is rebuilt from Request on every read, so replacing Request
 * before sending changes what is sent. After the base response handling, the result is replaced by
 * the GUID found in the Location header, or by null when that header is absent.
 */
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    /// <summary> Rest call to send the invitation management </summary>
    [RestPath("type/appointment/ical"),
     HttpMethodPost("PostBody"),
     RestServerInterfaceVersion("v6.0")]
    public class InvitationmanagementRestCall : XrmRestCall<GUID>
    {
        public InvitationManagementRequest Request { get; set; }

        public JObject PostBody => GeneratePostBody();

        /// <param name="request"> The invitation request. </param>
        public InvitationmanagementRestCall(InvitationManagementRequest request)
        {
            Request = request;
        }

        private JObject GeneratePostBody()
        {
            var jsonObject = new JObject();
            jsonObject.Add("emailAddress", Request.EmailAddress);
            jsonObject.Add("icscommand", Request.ICsCommand);
            jsonObject.Add("icalsource", Request.ICalSource);
            return jsonObject;
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            // Runs first, so whatever the base stores in Entity is overwritten below.
            await base.ProcessResponseAsync(httpResponse, restResponse);

            // the guid of the appointment is taken from the Location header
            var headers = httpResponse.Headers;
            if (headers.ContainsKey("Location"))
            {
                // Example: for a Location ending in "/type/appointment/ABC123", splitting on '/'
                // and taking the segment after the last "appointment" yields "ABC123".
                var uriList = headers["Location"].Split('/').ToList();
                var index = uriList.FindLastIndex(p => p.Equals("appointment"));
                var guid = uriList[ index + 1];
                restResponse.Entity = new GUID(guid);
            }
            else
            {
                restResponse.Entity = null;
            }
        }
    }
}
