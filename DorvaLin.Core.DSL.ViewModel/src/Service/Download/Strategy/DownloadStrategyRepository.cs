/*
 * Maps object type names to the download strategy that handles them. The constructor creates one
 * instance each of the appointment, holiday and phone call strategies, all sharing the same
 * backend and factories, and keys them by their ObjectTypeName. GetStrategyFor returns null for a
 * type with no registered strategy. The open variant replaces the appointment entry after the base
 * constructor has filled the dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    public class DownloadStrategyRepository : IDownloadStrategyRepository
    {
        protected readonly IDictionary<ObjectTypeName, IDownloadStrategy> RegisteredStrategies;

        public DownloadStrategyRepository(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory)
        {
            var strategies = new IDownloadStrategy[]
            {
                new GetAppointmentListByIntervalStrategy(backend, coreDataObjectFactory, teamFilterFactory),
                new GetHolidaysByIntervalStrategy(backend, coreDataObjectFactory, teamFilterFactory),
                new GetPhonecallListByIntervalStrategy(backend, coreDataObjectFactory, teamFilterFactory)
            };
            // ToDictionary throws ArgumentException if two strategies report the same
            // ObjectTypeName, so each strategy must have a distinct type name.
            RegisteredStrategies = strategies.ToDictionary(strategy => strategy.ObjectTypeName);
        }

        public IDownloadStrategy GetStrategyFor(ObjectTypeName objectTypeName)
        {
            IDownloadStrategy strategy;
            // When the type is not registered, TryGetValue leaves strategy null, and that null is
            // what callers receive.
            RegisteredStrategies.TryGetValue(objectTypeName, out strategy);
            return strategy;
        }
    }

    public class OpenDownloadStrategyRepository : DownloadStrategyRepository
    {
        public OpenDownloadStrategyRepository(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory)
            : base(backend, coreDataObjectFactory, teamFilterFactory)
        {
            // The indexer overwrites the existing APPOINTMENT entry; Add would throw here because
            // the base constructor has already registered that key.
            RegisteredStrategies["APPOINTMENT"] = new GetOpenAppointmentListByIntervalStrategy(backend, coreDataObjectFactory, teamFilterFactory);
        }
    }
}
