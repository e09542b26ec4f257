/*
 * Loads the records of one object type that fall in a date interval and returns them as core mass
 * data. A derived class supplies ObjectTypeName, which is used both for the team filter and for
 * the backend query. GetForIntervalAsync builds the team filter from the requested user ids, calls
 * the backend with "START_DT" and RequiredFields, removes entries that share a GGUID, and passes
 * the remaining list to the core data object factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    public abstract class CalendarDataSource : ICalendarDataSource
    {
        private readonly IBackend _backend;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ITeamFilterFactory _teamFilterFactory;

        public abstract ObjectTypeName ObjectTypeName { get; }

        /// <summary>
        /// Fields requested from the backend for every object. The list reference is readonly, but
        /// its contents can still be changed by derived classes.
        /// </summary>
        protected readonly List<FieldName> RequiredFields = new List<FieldName>
        {
            (FieldName)"KEYWORD",
            (FieldName)"START_DT",
            (FieldName)"END_DT",
            (FieldName)"OWNERNAME"
        };


        protected CalendarDataSource(
            IBackend backend,
            ICoreDataObjectFactory coreDataObjectFactory,
            ITeamFilterFactory teamFilterFactory)
        {
            _coreDataObjectFactory = coreDataObjectFactory;
            _teamFilterFactory = teamFilterFactory;
            _backend = backend;
        }

        /// <summary>
        /// The logged-in user is always the first entry. A null or empty list adds the
        /// public-records entry instead of any user entries, so [5, 7] yields LoggedInUser, oid 5,
        /// oid 7.
        /// </summary>
        private TeamFilter CreateTeamFilter(IList<int> userIdList)
        {
            var teamFilterEntryList = new List<TeamFilterEntry>
            {
                TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser),
            };

            if (userIdList == null || !userIdList.Any())
            {
                teamFilterEntryList.Add(TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.PublicRecords));
            }
            else
            {
                teamFilterEntryList.AddRange(userIdList.Select(TeamFilterEntry.CreateByOid));
            }

            return _teamFilterFactory.CreateWithDefaultRole(ObjectTypeName, teamFilterEntryList);
        }

        public async Task<ICoreMassData> GetForIntervalAsync(IEnumerable<int> userIdList, DateTime startDayOfInterval, DateTime endDayOfInterval)
        {
            // Materialising the list lets CreateTeamFilter check Any and then Select without
            // enumerating the caller's sequence twice. A null input stays null.
            var teamFilter = CreateTeamFilter(userIdList?.ToList());

            var dataObjectList = await _backend.GetDataObjectsByInterval(
                ObjectTypeName,
                startDayOfInterval,
                endDayOfInterval,
                "START_DT",
                -1,
                RequiredFields,
                teamFilter);

            // Grouping by GGUID keeps only the first object for each id, in order of first
            // appearance. If the backend returns the same record twice, only one copy reaches the
            // factory.
            dataObjectList = new DataObjectList(
            dataObjectList.Objects
                .GroupBy(p => p.GGUID)
                .Select(g => g.First()));

            return _coreDataObjectFactory.CreateCoreMassData(dataObjectList);
        }
    }
}
