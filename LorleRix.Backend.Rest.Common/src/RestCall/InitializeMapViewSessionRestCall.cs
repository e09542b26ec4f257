/*
 * Starts a map view session with a POST to geodata/session under interface v3.0, sending the
 * stored parameters object as JSON.
 */
using VelreRa.Attributes;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodPost("PostBody"),
     HttpHeader("Content-Type", "application/json"),
     RestServerInterfaceVersion("v3.0"),
     RestPath("geodata/session")]
    public class InitializeMapViewSessionRestCall : XrmRestCall<MapViewSession>
    {
        private readonly MapViewSessionParameters _mapViewSessionParameters;

        public InitializeMapViewSessionRestCall(MapViewSessionParameters mapViewSessionParameters)
        {
            _mapViewSessionParameters = mapViewSessionParameters;
        }

        /// <summary>
        /// Serialized again on every read, so the body reflects the parameters object's state at
        /// the moment the request is built.
        /// </summary>
        public JObject PostBody => GeneratePostBody();

        private JObject GeneratePostBody()
        {
            return JObject.FromObject(_mapViewSessionParameters);
        }
    }
}
