/*
 * Describes a v3.0 DELETE that closes one map view session, identified by its session id in the
 * path.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Http;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestServerInterfaceVersion("v3.0")]
	[HttpMethodDelete]
	[RestPath("geodata/session/{SessionId}")]
	public class CloseMapViewSessionRestCall : XrmRestCall<MapViewSession>
	{
		private readonly MapViewSession _mapViewSession;

		/// <summary>
		/// Read from the held session on each access, so a null session fails when this is read,
		/// not at construction.
		/// </summary>
		public string SessionId => _mapViewSession.SessionId;

		public CloseMapViewSessionRestCall(MapViewSession mapViewSession)
		{
			_mapViewSession = mapViewSession;
		}
	}
}
