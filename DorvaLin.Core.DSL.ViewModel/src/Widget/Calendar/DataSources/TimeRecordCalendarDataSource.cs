using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.DSL.Model;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using ComparisonFilter = LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    /// <summary>
    /// Unlike the other calendar sources, this one builds its own query instead of deriving from
    /// CalendarDataSource, because it also filters on user guids.
    /// </summary>
    public class TimeRecordCalendarDataSource : ICalendarDataSource
    {
        private readonly IBackend _backend;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        public ObjectTypeName ObjectTypeName => ObjectTypeNames.TimeRecord;

        public TimeRecordCalendarDataSource(
            IBackend backend,
            IFieldResolverService fieldResolverService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            ICorePermissionOwnerRepository corePermissionOwnerRepository)
        {
            _backend = backend;
            _fieldResolverService = fieldResolverService;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
        }

        #region Fetching

        /// <summary>
        /// Fetches time records of the given users that overlap the interval. A record counts when
        /// it starts on or before the end day and ends on or after the start day, so records
        /// spanning either boundary are included.
        /// </summary>
        public async Task<ICoreMassData> GetForIntervalAsync(IEnumerable<int> userIdList, 
            DateTime startDayOfInterval, DateTime endDayOfInterval)
        {
            //first, get team filter
            var userIds = new HashSet<int>(userIdList ?? Enumerable.Empty<int>());
            // Only ids that match a known user permission owner survive here, so an id with no
            // such owner is silently dropped from the guid filter. If none match, the guid list is
            // empty and no guid filter is applied, leaving the team filter to choose the records.
            var validUserGuids =
                _corePermissionOwnerRepository.GetAll(CorePermissionOwnerType.User)
                .Where(user => userIds.Contains(user.Id))
                .Select(user => user.Gguid)
                .ToArray();

            //timerecord
            var query = new Query
            {
                Filter = new LogicFilter(LogicFilterType.And,
                    validUserGuids.Any() ? new ComparisonFilter.GuidsComparisonFilter(FieldNames.TimeRecord.UserGuid,
                        ComparisonOperator.In, validUserGuids) : null,
                    new ComparisonFilter.DateTimeComparisonFilter(FieldNames.TimeRecord.Start,
                        ComparisonOperator.LessThanOrEqual, endDayOfInterval),
                    new ComparisonFilter.DateTimeComparisonFilter(FieldNames.TimeRecord.End,
                        ComparisonOperator.GreaterOrEqual, startDayOfInterval)
                    ),
                OrderBy = new[] { new QueryOrdering {Direction = SortOrderDirection.Ascending, Field = FieldNames.TimeRecord.Start} },
                TeamFilter = CreateTeamFilter(userIds),
            };

            // Arguments are passed as they stand; results come back ordered by start time
            // ascending as set in the query.
            var dataObjectList = await _backend.GetDataObjectList(ObjectTypeName, query, "",
                null , 1, -1, ResolveFields(), false, false);

            return _coreDataObjectFactory.CreateCoreMassData(dataObjectList);
        }

        /// <summary>
        /// Minimum fields every time record must carry for display, merged with the list fields
        /// resolved from the type definition.
        /// </summary>
        private static readonly FieldName[] Fields =
        {
            FieldNames.Gguid,
            FieldNames.Keyword,
            FieldNames.TimeRecord.Start,
            FieldNames.TimeRecord.End,
            new FieldName("OWNERNAME"),
        };

        /// <summary>
        /// An empty user set falls back to the current user's own entries rather than an empty
        /// team. The guid filter is left out for the same empty set, so it does not hide them.
        /// </summary>
        private TeamFilter CreateTeamFilter(IReadOnlyCollection<int> userIds) =>
            userIds.Any()
            ? TeamFilter.CreateWithEntries(ObjectTypeName, userIds.Select(TeamFilterEntry.CreateByOid))
            : TeamFilter.CreateWithEntries(ObjectTypeName, new[] { TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser) });

        // assumes we have permission to read those fields
        private IReadOnlyCollection<FieldName> ResolveFields() =>
            _objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeName, out var objectType)
                ? _fieldResolverService
                    .ResolveFieldsForList(objectType)
                    .Concat(Fields)
                    .Distinct()
                    .ToArray()
                : Fields;

        #endregion
    }
}
