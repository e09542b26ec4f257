/*
 * Download strategies for appointments. The plain variant adds five appointment fields to the
 * inherited base field list. The open variant runs that constructor first and then removes
 * SYNCSTATE, so its downloads request every appointment field except the sync state.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy
{
    public class GetAppointmentListByIntervalStrategy : DownloadStrategy
    {
        public override ObjectTypeName ObjectTypeName => "APPOINTMENT";

        public GetAppointmentListByIntervalStrategy(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory)
            : base(backend, coreDataObjectFactory, teamFilterFactory)
        {
            RequiredFields.Add("WHOLEDAY");
            RequiredFields.Add("FOREIGNEDITPERMISSION");
            RequiredFields.Add("CASAWAY");
            RequiredFields.Add("SYNCSTATE");
            RequiredFields.Add(FieldNames.Recurrence.PeriodSchema);
        }
    }

    public class GetOpenAppointmentListByIntervalStrategy : GetAppointmentListByIntervalStrategy
    {
        public GetOpenAppointmentListByIntervalStrategy(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ITeamFilterFactory teamFilterFactory)
            : base(backend, coreDataObjectFactory, teamFilterFactory)
        {
            // This runs after the parent constructor has added SYNCSTATE, so the field is really
            // removed. If it were absent, Remove would just return false.
            RequiredFields.Remove("SYNCSTATE");
        }
    }
}
