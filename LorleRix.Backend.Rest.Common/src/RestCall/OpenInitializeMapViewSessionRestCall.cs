/*
 * Opens a map view session by POSTing a form-encoded viewId and optional clusterLevel to
 * geodata/session under interface v6.0. 201 Created counts as success alongside the base codes.
 * After the base response processing, the session id is cut from the Location header and stored on
 * the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Maps;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodPost("PostBody"),
     HttpHeaderAttribute("Content-Type", "application/x-www-form-urlencoded"),
     HttpHeaderAttribute("Accept", "application/json"),
     IgnoreSerializeToStream(),
     RestServerInterfaceVersion("v6.0"),
     RestPath("geodata/session")]
    public class OpenInitializeMapViewSessionRestCall : XrmRestCall<GeoSessionDataList>
    {
        private readonly string _viewId;
        private readonly int? _clusterLevel;

        public OpenInitializeMapViewSessionRestCall(string viewId, int? clusterLevel = null)
        {
            _viewId = viewId;
            _clusterLevel = clusterLevel;
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GeoSessionDataList> restResponse)
        {
            await base.ProcessResponseAsync(httpResponse, restResponse);
            var sessionId = ReadSessionIdFromResponse(httpResponse);
            // The base processing must have set Entity, otherwise this assignment throws a
            // NullReferenceException.
            restResponse.Entity.SessionId = sessionId;
        }

        /// <summary>
        /// extract the sessionId from the location field
        /// </summary>
        private static string ReadSessionIdFromResponse(HttpResponse httpResponse)
        {
            // Example: a Location ending in "/geodata/session/S42?x=1" gives the last segment
            // "S42?x=1", and removing from '?' onward leaves "S42".
            var uri = httpResponse.Headers["Location"].Split('/').Last();
            var indexQueryString = uri.IndexOf('?');
            if (indexQueryString >= 0)
            {
                uri = uri.Remove(indexQueryString);
            }
            return uri;
        }

        protected override void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
        {
            base.AssembleSuccessStatusCodes(successStatusCodes);
            successStatusCodes.Add(HttpStatusCode.Created);
        }

        /// <summary>
        /// Example: viewId "V1" with clusterLevel 3 gives "viewId=V1&amp;clusterLevel=3", and
        /// without a level just "viewId=V1". The viewId is not URL-encoded, and each read makes a
        /// new stream at position zero.
        /// </summary>
        public Stream PostBody => new MemoryStream(Encoding.UTF8.GetBytes($"viewId={_viewId}" +
                (_clusterLevel.HasValue ? $"&clusterLevel={_clusterLevel.Value.ToString()}" : string.Empty)));
    }
}
