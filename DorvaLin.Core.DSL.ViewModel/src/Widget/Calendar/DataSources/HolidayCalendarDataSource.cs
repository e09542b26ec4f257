/*
 * Supplies holidays to the calendar by reusing the base calendar data source unchanged, fixing
 * only the object type it reports and adding one more field to fetch.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
	public class HolidayCalendarDataSource : CalendarDataSource
	{
		/// <summary>
		/// Fixed to the holiday type, which matches the "HOLIDAY" case both factories use to choose
		/// this class.
		/// </summary>
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Holiday;

		public HolidayCalendarDataSource(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory,
			ITeamFilterFactory teamFilterFactory)
			: base(backend, coreDataObjectFactory, teamFilterFactory)
		{
			// Permission status is fetched with each holiday beyond the base fields.
			RequiredFields.Add(new FieldName("CASTWPERMISSIONSTATUS"));
		}
	}
}
