/*
 * Base class for downloading one object type over a date interval. It builds a team filter from
 * the given user ids and asks the backend for objects whose START_DT lies in the interval, loading
 * only the fields in RequiredFields. It then drops objects that share a GGUID and wraps the rest
 * as core mass data. Subclasses supply ObjectTypeName and may change RequiredFields in their
 * constructors, which run before any download uses the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    public abstract class DownloadStrategy : IDownloadStrategy
    {
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ITeamFilterFactory _teamFilterFactory;

        public abstract ObjectTypeName ObjectTypeName { get; }

        /// <summary>
        /// Each instance has its own list, so subclasses can add or remove fields in their
        /// constructors without affecting other strategies. The field initializer runs before any
        /// constructor body, so the list already exists when a subclass constructor edits it.
        /// </summary>
        protected readonly List<FieldName> RequiredFields = new List<FieldName> { "KEYWORD", "START_DT", "END_DT", "OWNERNAME" };

        protected DownloadStrategy(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory)
        {
            _coreDataObjectFactory = coreDataObjectFactory;
            _teamFilterFactory = teamFilterFactory;
            _backend = backend;
        }

        protected TeamFilter CreateTeamFilter(IList<int> userIdList)
        {
            // The logged-in user's entry is always included; with no user ids the filter falls back
            // to the public records.
            var teamFilterEntries = new List<TeamFilterEntry> { TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser) };

            if (userIdList == null || !userIdList.Any())
            {
                teamFilterEntries.Add(TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.PublicRecords));
            }
            else
            {
                teamFilterEntries.AddRange(userIdList.Select(TeamFilterEntry.CreateByOid));
            }

            // ObjectTypeName is the subclass override, so the filter is scoped to the type this
            // strategy downloads.
            return _teamFilterFactory.CreateWithDefaultRole(ObjectTypeName, teamFilterEntries);
        }

        public async Task<ICoreMassData> GetDataObjectListForIntervalAsync(IEnumerable<int> userIdList, System.DateTime startDayOfInterval, System.DateTime endDayOfInterval)
        {
            // The ids are copied into a list first, so CreateTeamFilter can test for emptiness and
            // then enumerate them without running the source sequence twice.
            var userTeamFilter = CreateTeamFilter(userIdList.ToList());
            // The backend is cast to ICommonBackend on every call, so a backend that does not
            // implement it throws InvalidCastException here. START_DT is the field matched against
            // the interval, and only RequiredFields are loaded.
            var dataObjectList = await ((ICommonBackend)_backend).GetDataObjectsByInterval(ObjectTypeName, startDayOfInterval, endDayOfInterval, "START_DT", -1, RequiredFields,
                    userTeamFilter);

            // Keeps only the first object for each GGUID, in backend order. For example, objects
            // A(g1), B(g2), C(g1) become A and B.
            dataObjectList = new DataObjectList(dataObjectList.Objects
                .GroupBy(p => p.GGUID)
                .Select(g => g.First()));

            return _coreDataObjectFactory.CreateCoreMassData(dataObjectList, null);
        }

    }
}
