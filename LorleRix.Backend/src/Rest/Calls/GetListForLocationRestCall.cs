/*
 * Fetches the records of a geodata session for the given tile and cluster category as a
 * DataObjectList. The session id goes into the path, and the tile, category and ordering go into
 * query parameters.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("geodata/session/{SessionId}/records/full")]
    [QueryParameter("tile-ids", "{TileId}")]
    [QueryParameter("cluster-category", "{ClusterCategory}")]
    [QueryParameter("order-by", "{OrderBy}")]
    [QueryParameter("include-deactivated", "{IncludeDeactivatedQueryParameter}")]
    public class GetListForLocationRestCall : XrmRestCall<DataObjectList>
    {
        private string TileId { get; }
        private string SessionId { get; }
        private string ClusterCategory { get; }
        private string OrderBy { get; }
        public bool IncludeDeactivatedContacts { get; set; }
        /// <summary>
        /// Is "true" only when deactivated contacts are wanted and null otherwise, so false is
        /// never sent as a value.
        /// </summary>
        public string IncludeDeactivatedQueryParameter => IncludeDeactivatedContacts ? "true" : null;

        /// <summary>
        /// The order of the arguments (session, tile, category, ordering) differs from the order in
        /// which the properties are assigned.
        /// </summary>
        public GetListForLocationRestCall(string sessionId, string tileId, string clusterCategory, string orderBy)
        {
            TileId = tileId;
            SessionId = sessionId;
            ClusterCategory = clusterCategory;
            OrderBy = orderBy;
        }
    }
}
