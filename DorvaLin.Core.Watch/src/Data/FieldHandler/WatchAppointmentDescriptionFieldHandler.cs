/*
 * Computes the default description of an appointment from its Start and End fields, which are
 * declared as dependencies and read from dependentFields.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.Watch.Data.FieldHandler
{
    public class WatchAppointmentDescriptionFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;
        public override FieldName FieldName => FieldNames.DefaultDescription;
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Appointment.Start,
            FieldNames.Appointment.End
        );

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            System.DateTime? appointmentStart = dependentFields.GetValue<System.DateTime?>(FieldNames.Appointment.Start);
            System.DateTime? appointmentEnd = dependentFields.GetValue<System.DateTime?>(FieldNames.Appointment.End);

            // If either bound is missing, the description is an empty string rather than a partial
            // range.
            if (!appointmentStart.HasValue || !appointmentEnd.HasValue)
            {
                return string.Empty;
            }

            // Only the calendar dates are compared, so the times on the same day do not matter
            // here.
            if (appointmentStart.Value.Date == appointmentEnd.Value.Date)
            {
                // Same day: the date appears once, then both times in the current culture's short
                // formats, e.g. start 09:00 and end 10:30 give "<date> 09:00 – 10:30".
                return $"{appointmentStart:d} {appointmentStart:t} – {appointmentEnd:t}";
            }

            // Different days: each bound gets its own date and time, so an overnight range shows
            // both dates.
            return $"{appointmentStart:d} {appointmentStart:t} – {appointmentEnd:d} {appointmentEnd:t}";
        }
    }
}
