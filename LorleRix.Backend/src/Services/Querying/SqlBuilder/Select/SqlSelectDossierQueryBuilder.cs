/*
 * Builds a select over a DOSSIER(...) source, which takes a list of object type names plus the
 * source object's type and hexadecimal GUID. The base builder assembles the statement from the
 * overridden FROM and search pieces. The search term becomes a matchesRelevantField call. Smart
 * tags are never serialized for this source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    internal class SqlSelectDossierQueryBuilder : SqlSelectQueryBuilderBase
    {
        private readonly ObjectTypeName _sourceObjectTypeName;
        private readonly GUID _sourceGuid;
        private readonly ObjectTypeName[] _dossierObjectTypeNames;

        public SqlSelectDossierQueryBuilder(IServerFeatureSet serverFeatureSet, IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService, ISmartTagFilterSerializer smartTagFilterSerializer,
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid, IEnumerable<ObjectTypeName> dossierObjectTypeNames)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer, queryModifierService, smartTagFilterSerializer, sourceObjectTypeName)
        {
            _sourceObjectTypeName = sourceObjectTypeName;
            _sourceGuid = sourceGuid;
            _dossierObjectTypeNames = dossierObjectTypeNames?.ToArray();
        }

        private string DossierObjectTypeNames => BuildDossierObjectTypeNames();

        /// <summary>
        /// Returns "*" when the type list is null or empty; otherwise it joins the names with
        /// commas, so types A and B give "A,B".
        /// </summary>
        private string BuildDossierObjectTypeNames()
        {
            if (_dossierObjectTypeNames == null || !_dossierObjectTypeNames.Any())
            {
                return "*";
            }
            return string.Join(",", _dossierObjectTypeNames);
        }

        protected override string BuildFromSql()
        {
            string additionalDossierParam = string.Empty;
            // The handler's extra parameter is appended after a semicolon only when it is
            // non-empty, so a null value leaves the argument list unchanged. With NO_LINK_COLUMNS
            // the result ends in ";Type:<hex>;NO_LINK_COLUMNS)".
            if (!string.IsNullOrEmpty(BackendQueryHandler.NoLinkFieldsDossierParameter))
            {
                additionalDossierParam = $";{BackendQueryHandler.NoLinkFieldsDossierParameter}";
            }
            return $"DOSSIER({DossierObjectTypeNames};{_sourceObjectTypeName}:{_sourceGuid.AsHexadecimal}{additionalDossierParam})";
        }

        protected override string BuildWhereSearchSql()
        {
            // A null, empty or whitespace-only term adds no search condition.
            if (string.IsNullOrWhiteSpace(SearchTerm))
            {
                return null;
            }

            // The term is escaped first, and then each asterisk becomes the % wildcard, so a
            // trailing * in "ab*" turns into "ab%".
            var searchTerm = Escape(SearchTerm)
                .Replace("*", "%");

            return "matchesRelevantField('" + searchTerm + "')";

        }

        /// <summary>
        /// Returns null whatever tags are passed.
        /// </summary>
        protected override string SerializeSmartTags(IEnumerable<SmartTag> smartTags)
        {
            return null;
        }
    }
}
