/*
 * Computes a default description for appointments from their start, end and whole-day fields.
 * These fields are declared as dependencies so GetValue can read them from dependentFields.
 * Formatting of the interval is left to the injected date formatter, and the description is
 * labelled with the generic description title.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentDescriptionFieldHandler : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;
        public override FieldName FieldName => FieldNames.DefaultDescription;
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Appointment.Start, FieldNames.Appointment.End, FieldNames.Appointment.WholeDay);

        public AppointmentDescriptionFieldHandler(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            bool? isWholeDay = dependentFields.GetValue<bool?>(FieldNames.Appointment.WholeDay);
            DateTime? start = dependentFields.GetValue<DateTime?>(FieldNames.Appointment.Start);
            DateTime? end = dependentFields.GetValue<DateTime?>(FieldNames.Appointment.End);

            // A null whole-day flag is treated as not whole-day.
            if (isWholeDay.HasValue && isWholeDay.Value)
            {
                // A whole-day end is taken as the midnight after the last day, so one day is
                // subtracted. For example, a start of Monday 00:00 and an end of Thursday 00:00
                // describe Monday to Wednesday. Only the date parts are passed, and a missing
                // start or end stays null.
                var dateTimes = _dateFormatter.FormatInterval(start?.Date, end?.Date.AddDays(-1), true, true);
                // An empty formatted interval yields an empty string rather than the postfix on
                // its own. Otherwise, the whole-day postfix is appended after a comma.
                return string.IsNullOrEmpty(dateTimes) ? string.Empty : $"{dateTimes}, {Strings.WholedayPostfix}";
            }

            // A timed appointment passes its full start and end values, including any nulls,
            // directly to the formatter.
            return _dateFormatter.FormatInterval(start, end, false, true);
        }
    }
}
