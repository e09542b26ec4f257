/*
 * Describes a v3.0 DELETE of a map view session, taking the {SessionId} path segment from the
 * session object passed in.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestServerInterfaceVersion("v3.0")]
    [HttpMethodDelete]
    [RestPath("geodata/session/{SessionId}")]
    public class CloseMapViewSessionRestCall : XrmRestCall<MapViewSession>
    {
        private readonly MapViewSession _mapViewSession;

        /// <summary>
        /// Read from the stored session at each access, so it reflects that object's current
        /// SessionId.
        /// </summary>
        public string SessionId => _mapViewSession.SessionId;

        public CloseMapViewSessionRestCall(MapViewSession mapViewSession)
        {
            _mapViewSession = mapViewSession;
        }
    }
}
