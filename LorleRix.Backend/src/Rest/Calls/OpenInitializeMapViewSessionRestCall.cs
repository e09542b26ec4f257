/*
 * Opens a map view session by POSTing a form-encoded body with the view id and an optional cluster
 * level to geodata/session. A 201 Created reply also counts as success. After the base call has
 * handled the response, the session id is taken from the last path segment of the response
 * Location header and stored on the returned GeoSessionDataList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v6.0")]
    [HttpMethodPost]
    [HttpHeader("Content-Type", "application/x-www-form-urlencoded")]
    [HttpHeader("Accept", "application/json")]
    [RestPath("geodata/session")]
    public class OpenInitializeMapViewSessionRestCall : XrmRestCall<GeoSessionDataList>
    {
        private readonly int? _clusterLevel;

        private readonly string _viewId;

        public OpenInitializeMapViewSessionRestCall(string viewId, int? clusterLevel = null)
        {
            _viewId = viewId;
            _clusterLevel = clusterLevel;
        }

        protected override Task<Stream> AssembleRequestEntity()
        {
            // Builds the form body by hand, for example viewId "v1" with clusterLevel 3 gives
            // "viewId=v1&clusterLevel=3", and a null cluster level gives just "viewId=v1".
            var body = $"viewId={_viewId}";

            if (_clusterLevel.HasValue)
            {
                body += string.Format($"&clusterLevel={_clusterLevel.Value}");
            }

            return Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(body)));
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GeoSessionDataList> restResponse)
        {
            // The base runs first so that restResponse.Entity exists before SessionId is written
            // into it.
            await base.ProcessResponseAsync(httpResponse, restResponse);

            var sessionId = ReadLastPathSegmentFromResponseLocation(httpResponse);

            restResponse.Entity.SessionId = sessionId;
        }

        protected override void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
        {
            // Keeps the base success codes and adds 201 Created, which the session endpoint can
            // answer with.
            base.AssembleSuccessStatusCodes(successStatusCodes);

            successStatusCodes.Add(HttpStatusCode.Created);
        }
    }
}
