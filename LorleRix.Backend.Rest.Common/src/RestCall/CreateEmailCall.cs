/*
 * Uploads a raw e-mail stream as message/rfc822 to the v3.0 email store and yields the GUID of the
 * stored mail. An optional timeout replaces the request's default. After the base processing runs,
 * the id is taken from the Location header instead of the body.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestServerInterfaceVersion("v3.0")]
    [HttpMethodPost(nameof(EmlContent))]
    [HttpHeader("Content-Type", "message/rfc822")]
    [IgnoreSerializeToStream]
    [RestPath("type/emailstore/file")]
    [QueryParameter("foreign-edit-permission-restriction", "{ForeignEditPermission}")]
    public class CreateEmailCall : XrmRestCall<GUID>
    {
        public Stream EmlContent { get; private set; }
        public int ForeignEditPermission { get; private set; }

        public TimeSpan? Timeout { get; private set; }

        public CreateEmailCall(Stream emlContent, ForeignEditPermission foreignEditPermission, TimeSpan? timeout = null)
        {
            EmlContent = emlContent;
            // The enum is sent as its integer value in the foreign-edit-permission-restriction
            // query parameter.
            ForeignEditPermission = (int) foreignEditPermission;
            Timeout = timeout;
        }

        /// <summary>
        /// Without a timeout from the constructor, the request keeps the base request's value.
        /// </summary>
        protected override HttpRequest CreateRequest()
        {
            var request = base.CreateRequest();
            if(Timeout != null) 
            {
                request.Timeout = (TimeSpan) Timeout;
            }

            return request;
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            // The base processing runs first, and any entity it set is then overwritten with the
            // id from the Location header.
            await base.ProcessResponseAsync(httpResponse, restResponse);

            // Takes the segment after the last "emailstore" in the Location URL, so
            // .../type/emailstore/ABC gives ABC.
            var emailLocationSegments = httpResponse.Headers["Location"].Split('/').ToList();
            var emailstoreSegmentIndex = emailLocationSegments.FindLastIndex(p => p.Equals("emailstore"));
            var guid = emailLocationSegments[emailstoreSegmentIndex + 1];

            restResponse.Entity = new GUID(guid);
        }
    }
}
