/*
 * Download strategy for the HOLIDAY object type that adds one field to the required fields it
 * inherits from DownloadStrategy.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    /// <summary>
    /// Holidays add a permission status field to the base set of fields.
    /// </summary>
    public class GetHolidaysByIntervalStrategy : DownloadStrategy
    {
        public override ObjectTypeName ObjectTypeName => "HOLIDAY";

        public GetHolidaysByIntervalStrategy(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory)
            : base(backend, coreDataObjectFactory, teamFilterFactory)
        {
            // This runs after the base constructor, so the field is appended to whatever required
            // fields the base already holds.
            RequiredFields.Add("CASTWPERMISSIONSTATUS");
        }
    }
}
