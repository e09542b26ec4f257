/*
 * Picks the value accessor for a date-time field from the data object's type name and the field
 * name. Appointment start and end fields get appointment-specific accessors that also receive the
 * data object. Recurrence period start and end fields on an appointment get an accessor whose
 * value cannot be removed. Every other field gets the default accessor, and the checks run in
 * order, so the first match wins.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public class DateTimeFieldWidgetValueAccessorFactory : IDateTimeFieldWidgetValueAccessorFactory
    {
        private readonly IDateFormatter _dateFormatter;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public DateTimeFieldWidgetValueAccessorFactory(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateFormatter = dateFormatter;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        public IDateTimeFieldWidgetValueAccessor Create(ICoreDataObject coreDataObject, ICoreField coreField)
        {
            if (coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment && coreField.FieldName == FieldNames.Appointment.Start) {
                return new AppointmentTimeFieldWidgetValueAccessors.AppointmentStartFieldWidgetValueAccessor(_dateFormatter, _dateTimeInfoProvider, coreField, coreDataObject);
            }
            if (coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment && coreField.FieldName == FieldNames.Appointment.End)
            {
                return new AppointmentTimeFieldWidgetValueAccessors.AppointmentEndFieldWidgetValueAccessor(_dateFormatter, _dateTimeInfoProvider, coreField, coreDataObject);
            }

            // Only appointment objects reach this branch; recurrence period fields on other object
            // types fall through to the default accessor.
            if (coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment && ((coreField.FieldName == FieldNames.Recurrence.PeriodStart) || (coreField.FieldName == FieldNames.Recurrence.PeriodEnd))) {
                return new RecurrenceRangeDateFieldWidgetValueAccessor(_dateFormatter, _dateTimeInfoProvider, coreField);
            }

            return new DefaultDateTimeFieldWidgetValueAccessor(_dateFormatter, _dateTimeInfoProvider, coreField);
        }
    }
}
