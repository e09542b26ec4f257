/*
 * Defines the appointment source that TortaVelCalendarDataSourceFactory returns for "APPOINTMENT".
 * It works as the base calendar source, but asks for four more fields with each appointment.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
	public class TortaVelAppointmentCalendarDataSource : CalendarDataSource
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

		/// <summary>
		/// These additions run after the base constructor, so they extend its default field list
		/// rather than replace it.
		/// </summary>
		public TortaVelAppointmentCalendarDataSource(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory,
			ITeamFilterFactory teamFilterFactory)
			: base(backend, coreDataObjectFactory, teamFilterFactory)
		{
			// Whole-day, edit permission, away and recurrence fields are needed on top of the base
			// fields to draw appointments.
			RequiredFields.Add(FieldNames.Appointment.WholeDay);
			RequiredFields.Add(FieldNames.ForeignEditPermission);
			// This field has no FieldNames constant and is named by a raw string, so a misspelling
			// would not be caught at compile time.
			RequiredFields.Add(new FieldName("CASAWAY"));
			RequiredFields.Add(FieldNames.Recurrence.PeriodSchema);
		}
	}
}
