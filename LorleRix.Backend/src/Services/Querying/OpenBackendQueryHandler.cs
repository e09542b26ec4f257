/*
 * Supplies the Open variant's query fragments. Uncommitted records are requested through a table
 * prefix, and link fields are suppressed through link-join and dossier parameters. The prefix and
 * the dossier flag are returned only when the server feature set reports support, and null
 * otherwise.
 */
using LorleRix.Backend.Server.Feature;

namespace LorleRix.Backend.Services.Querying
{
    public class OpenBackendQueryHandler : IBackendQueryHandler
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public OpenBackendQueryHandler(IServerFeatureSet serverFeatureSet)
        {
            _serverFeatureSet = serverFeatureSet;
        }

        public string IncludeUncommittedRecordsTablePrefix => _serverFeatureSet.CanQueryUncommittedDataObjects.IsAvailable ? "@{INCLUDE_UNCOMMITTED}" : null;
        public string IncludeUncommittedRecordsHint => null;
        public string NoLinkFieldsHint => null;
        public string NoLinkFieldsLinkJoinParameter => "NO_LINK_COLUMNS";
        public string NoLinkFieldsDossierParameter => _serverFeatureSet.DossierQuerySupportsNoLinkColumnsFlag.IsAvailable ? "NO_LINK_COLUMNS" : null;
    }
}
