/*
 * Declares a download strategy for phone-call objects. It supplies only the object type name and
 * passes its backend, data-object factory and team-filter factory to the base class unchanged.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    public class GetPhonecallListByIntervalStrategy : DownloadStrategy
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"GWPHONECALL";

        public GetPhonecallListByIntervalStrategy(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory) :
            base(backend, coreDataObjectFactory, teamFilterFactory)
        {
        }
    }
}
