/*
 * Supplies the Gw variant's query fragments. Uncommitted records are requested through a hint,
 * offered only when the server feature set reports that capability. Link fields are suppressed
 * through a hint rather than parameters.
 */
using LorleRix.Backend.Server.Feature;

namespace LorleRix.Backend.Services.Querying
{
    public class GwBackendQueryHandler : IBackendQueryHandler
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public GwBackendQueryHandler(IServerFeatureSet serverFeatureSet)
        {
            _serverFeatureSet = serverFeatureSet;
        }

        public string IncludeUncommittedRecordsTablePrefix => null;
        /// <summary>
        /// Evaluated on every read, so the current availability reported by the feature set decides
        /// the hint.
        /// </summary>
        public string IncludeUncommittedRecordsHint => _serverFeatureSet.CanQueryUncommittedDataObjects.IsAvailable ? "SHOWHIDDENDUPLICATES" : null;
        public string NoLinkFieldsHint => "NOADDITIONALQUERYFIELDS";
        public string NoLinkFieldsLinkJoinParameter => null;
        public string NoLinkFieldsDossierParameter => null;
    }
}
