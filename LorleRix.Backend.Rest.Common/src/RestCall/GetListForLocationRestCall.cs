/*
 * Fetches the records for a geodata session as a DataObjectList. The session ID goes in the path,
 * while tile IDs, cluster category and ordering go as query parameters; all are fixed at
 * construction.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("geodata/session/{SessionId}/records/full")]
	[QueryParameter(name: "tile-ids", value: "{TileId}")]
  	[QueryParameter(name: "cluster-category", value: "{ClusterCategory}")]
  	[QueryParameter(name: "order-by", value: "{OrderBy}")]
  	public class GetListForLocationRestCall : XrmRestCall<DataObjectList>
	{
		private string TileId { get; }
		private string SessionId { get; }
		private string ClusterCategory { get; }
		private string OrderBy { get; }

		public GetListForLocationRestCall(string sessionId, string tileId, string clusterCategory, string orderBy)
		{
			TileId = tileId;
			SessionId = sessionId;
			ClusterCategory = clusterCategory;
			OrderBy = orderBy;
		}
	}
}
