/*
 * Calendar data source for phone calls. It only fixes the object type to PhoneCall and passes the
 * backend, object factory and team filter factory on, leaving all other behaviour to the
 * CalendarDataSource base.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
	public class PhoneCallCalendarDataSource : CalendarDataSource
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.PhoneCall;

		public PhoneCallCalendarDataSource(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory,
			ITeamFilterFactory teamFilterFactory)
			: base(backend, coreDataObjectFactory, teamFilterFactory)
		{
		}
	}
}
