/*
 * Supplies appointments to the calendar: the base interval query runs against the appointment
 * object type and loads the extra fields added here beside keyword, start, end and owner.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;

using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    public class GwAppointmentCalendarDataSource : CalendarDataSource
    {
        public override ObjectTypeName ObjectTypeName
        {
            // The base class reads this both to build the team filter and to query the backend, so
            // it decides both which objects are fetched and which default role applies.
            get { return ObjectTypeNames.Appointment; }
        }

        public GwAppointmentCalendarDataSource(
            IBackend backend, 
            ICoreDataObjectFactory coreDataObjectFactory, 
            ITeamFilterFactory teamFilterFactory)
                    : base(backend, coreDataObjectFactory, teamFilterFactory)
        {
            // Added in the constructor, after the base list exists; each instance appends to its
            // own list.
            RequiredFields.Add(FieldNames.Appointment.WholeDay);
            RequiredFields.Add(FieldNames.ForeignEditPermission);
            RequiredFields.Add((FieldName)"CASAWAY");
            RequiredFields.Add(FieldNames.Appointment.SyncState);
            RequiredFields.Add(FieldNames.Recurrence.PeriodSchema);
        }
    }
}
