/*
 * Opens a map view session by posting the given session parameters, serialized to JSON, to
 * geodata/session on server interface v3.0, and expects a MapViewSession back.
 */
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("geodata/session")]
    [RestServerInterfaceVersion("v3.0")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]

    public class InitializeMapViewSessionRestCall : XrmRestCall<MapViewSession>
    {
        private readonly MapViewSessionParameters _mapViewSessionParameters;


        public InitializeMapViewSessionRestCall(MapViewSessionParameters mapViewSessionParameters)
        {
            _mapViewSessionParameters = mapViewSessionParameters;
        }
        
        /// <summary>
        /// Serialized again on each read with Json.NET defaults, so later changes to the parameters
        /// object show up in the body.
        /// </summary>
        public JObject PostBody => GeneratePostBody();

        private JObject GeneratePostBody()
        {
            return JObject.FromObject(_mapViewSessionParameters);
        }
    }
}
