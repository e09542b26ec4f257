/*
 * Creates the select and union query builders. Every select builder receives the same feature set,
 * backend handler, serializers and modifier service this factory was constructed with. The
 * linked-select method chooses a strategy: without a source type it falls back to a plain select,
 * and it uses a link-join builder whenever IsLinkedToWhere cannot express the request. Union
 * builders receive only the team filter serializer and the builders to combine.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select.Union;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.SqlBuilder
{
    public class SqlQueryBuilderFactory : ISqlQueryBuilderFactory
    {
        private readonly IBackendQueryHandler _backendQueryHandler;
        private readonly ITeamFilterSerializer _teamFilterSerializer;
        private readonly IQueryFilterSerializer _queryFilterSerializer;
        private readonly IQueryModifierService _queryModifierService;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ISmartTagFilterSerializer _smartTagFilterSerializer;

        public SqlQueryBuilderFactory(IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService,
            IServerFeatureSet serverFeatureSet, ISmartTagFilterSerializer smartTagFilterSerializer)
        {
            _backendQueryHandler = backendQueryHandler;
            _teamFilterSerializer = teamFilterSerializer;
            _queryFilterSerializer = queryFilterSerializer;
            _queryModifierService = queryModifierService;
            _serverFeatureSet = serverFeatureSet;
            _smartTagFilterSerializer = smartTagFilterSerializer;
        }

        /// <summary>
        /// A plain select over one object type, with no source object or link constraints.
        /// </summary>
        public ISqlSelectQueryBuilder CreateSelect(ObjectTypeName objectTypeName)
        {
            return new SqlSelectQueryBuilder(_serverFeatureSet, _backendQueryHandler, _teamFilterSerializer, _queryFilterSerializer, _queryModifierService, _smartTagFilterSerializer, objectTypeName);
        }

        public ISqlSelectQueryBuilder CreateSelectWithSubQuery(ObjectTypeName objectTypeName, ISqlSelectQuery subQuery)
        {
            // The sub-query builder generates its own sq_<GUID> alias, because no alias is passed
            // here.
            return new SqlSelectFromSubQueryBuilder(_serverFeatureSet, _backendQueryHandler, _teamFilterSerializer, _queryFilterSerializer, _queryModifierService, _smartTagFilterSerializer, subQuery, objectTypeName);
        }

        public ISqlSelectQueryBuilder CreateLinkedSelect(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, SqlQueryLinkFieldInclusion linkFieldInclusion)
        {
            // A null source type leaves nothing to link from, so the result is an unrestricted
            // select on the target type and the remaining arguments are ignored.
            if (sourceObjectTypeName == null)
            {
                return CreateSelect(targetObjectTypeName);
            }

            // True only when at least one description sets a Direction; a null collection counts
            // as false. For example, two descriptions with one Direction set give true.
            bool hasLinkDirection = linkQueryDescriptions?.Any(description => description.Direction != null) == true;

            // The link join is chosen when the source and target types match, when no source GUID
            // is given, when link fields must always be included, or when a direction is needed
            // but IsLinkedToWhere cannot carry it on this server. Otherwise IsLinkedToWhere is
            // used. For example, different types, a GUID, no AlwaysInclude and no direction lead
            // to the IsLinkedToWhere builder.
            if (sourceObjectTypeName == targetObjectTypeName || sourceGuid == null || linkFieldInclusion == SqlQueryLinkFieldInclusion.AlwaysInclude
                || (hasLinkDirection && !_serverFeatureSet.IsLinkedToWhereSupportsDirection.IsAvailable))
            {
                // Only NeverInclude sets the flag; any other inclusion value that reaches this
                // branch passes false.
                var includeNoSqlLinkFieldsInQuery = linkFieldInclusion == SqlQueryLinkFieldInclusion.NeverInclude;
                return new SqlSelectLinkJoinQueryBuilder(_serverFeatureSet, _backendQueryHandler, _teamFilterSerializer, _queryFilterSerializer, _queryModifierService, _smartTagFilterSerializer, sourceObjectTypeName, sourceGuid,
                    targetObjectTypeName, linkQueryDescriptions, includeNoSqlLinkFieldsInQuery);
            }
            else
            {
                return new SqlSelectIsLinkedToWhereQueryBuilder(_serverFeatureSet, _backendQueryHandler, _teamFilterSerializer, _queryFilterSerializer, _queryModifierService, _smartTagFilterSerializer, sourceObjectTypeName, sourceGuid,
                    targetObjectTypeName, linkQueryDescriptions);
            }
        }

        /// <summary>
        /// A null or empty type list is passed through unchanged, and the dossier builder turns it
        /// into "*".
        /// </summary>
        public ISqlSelectQueryBuilder CreateDossierSelect(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, IEnumerable<ObjectTypeName> dossierObjectTypeNames)
        {
            return new SqlSelectDossierQueryBuilder(_serverFeatureSet, _backendQueryHandler, _teamFilterSerializer, _queryFilterSerializer, _queryModifierService, _smartTagFilterSerializer, sourceObjectTypeName, sourceGuid, dossierObjectTypeNames);
        }

        public ISqlUnionSelectQueryBuilder CreateUnionSelect(IReadOnlyCollection<ISqlSelectQueryBuilder> selectQueryBuilders)
        {
            return new SqlUnionSelectQueryBuilder(_teamFilterSerializer, selectQueryBuilders);
        }
    }
}
