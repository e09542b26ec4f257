/*
 * Select builder for a single object type with no link handling. It adds no behaviour of its own
 * and passes the object type to the shared base with null as the final argument. Its constructor
 * is internal, so only code in this assembly can create one.
 */
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    public class SqlSelectQueryBuilder : SqlSelectQueryBuilderBase
    {
        internal SqlSelectQueryBuilder(Server.Feature.IServerFeatureSet serverFeatureSet,
            IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService,
            ISmartTagFilterSerializer smartTagFilterSerializer,
            ObjectTypeName objectTypeName)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer,
                queryModifierService, smartTagFilterSerializer, objectTypeName, null)
        {
        }
    }
}
