/*
 * Groups the three local calculators behind one object and builds each from the shared
 * dependencies it needs.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Metadata.Loading;

namespace DorvaLin.Core.Storage.Common.Calculators
{
    public class LocalCalculators : ILocalCalculators
    {
        public ICalendarDurationCalculator CalendarDurations { get; }

        public IDossierDataObjectCalculator DossierDataObjects { get; }

        public IOpportunityPositionRecalculator OpportunityPositions { get; }

        /// <summary>
        /// Each calculator is created once here, so the dossier and opportunity calculators keep
        /// their session-aware caches for as long as this instance lives.
        /// </summary>
        public LocalCalculators(ISessionAwareCacheManager sessionAwareCacheManager, ISession session, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IMetadataLoaderRepository metadataLoaderRepository)
        {
            CalendarDurations = new CalendarDurationCalculator(metadataLoaderRepository);
            DossierDataObjects = new DossierDataObjectCalculator(session, sessionAwareCacheManager);
            OpportunityPositions = new OpportunityPositionRecalculator(sessionAwareCacheManager, objectTypeDefinitionRepository);
        }
    }
}
