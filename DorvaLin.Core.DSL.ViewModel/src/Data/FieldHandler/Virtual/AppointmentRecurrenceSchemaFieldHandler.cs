/*
 * Builds a human-readable sentence that describes an appointment's recurrence from four stored
 * fields: the period schema code, start date, end date and repetition count. GetValue reads these
 * fields through the dependent fields declared in Dependencies and picks either the no-recurrence
 * text or one of two templates. It fills a template with the schema label and with dates formatted
 * by the injected date formatter. Only schema codes 0 to 3 produce a sentence; any other code, or
 * a missing start date, gives null.
 */
using System;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Schema containing a human readable printable form of the recurrence schema for the current appointment.
    /// </summary>
    [VirtualFieldHandler]
    public class AppointmentRecurrenceSchemaFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;
        public override FieldName FieldName { get; } = (FieldName) "RECURRENCESCHEMA";

        /// <summary>
        /// Lists exactly the four fields that GetValue reads through dependentFields, so keep the
        /// two in step when adding a field.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Recurrence.PeriodSchema,
            FieldNames.Recurrence.PeriodStart,
            FieldNames.Recurrence.PeriodEnd,
            FieldNames.Recurrence.PeriodN);

        public AppointmentRecurrenceSchemaFieldHandler(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        /// <summary>
        /// The checks run in a fixed order: no schema gives the no-recurrence text, an unknown
        /// schema or a missing start gives null, and an end date wins over a repetition count. With
        /// neither an end date nor a count, the no-recurrence text is returned. Example: schema 1
        /// with a start, an end and N 5 yields the weekly start-and-end text, and N is ignored.
        /// </summary>
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var schema = dependentFields.GetValue<int?>(FieldNames.Recurrence.PeriodSchema);
            if (!schema.HasValue)
            {
                return CreateSchemaWithoutRecurrence();
            }

            // A code outside 0 to 3 returns null rather than text, so GetSchemaString's empty
            // default is never reached from here.
            if (!IsValidSchema(schema.Value))
            {
                return null;
            }

            var start = dependentFields.GetValue<DateTime?>(FieldNames.Recurrence.PeriodStart);
            if (!start.HasValue)
            {
                return null;
            }

            var end = dependentFields.GetValue<DateTime?>(FieldNames.Recurrence.PeriodEnd);
            if (end.HasValue)
            {
                return CreateSchemaWithEndDate(schema.Value, start.Value, end.Value);
            }

            var n = dependentFields.GetValue<int?>(FieldNames.Recurrence.PeriodN);
            if (n.HasValue)
            {
                return CreateSchemaWithRepetition(schema.Value, start.Value, n.Value);
            }

            // A schema and a start with no end and no count still read as no recurrence.
            return CreateSchemaWithoutRecurrence();
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
            fieldDefinition.DisplayName = Strings.RecurrenceSchemaDisplayName;
        }

        private bool IsValidSchema(int schema)
        {
            return 0 <= schema && schema <= 3;
        }

        private static string CreateSchemaWithoutRecurrence()
        {
            return Strings.RecurrenceSchemaNoRecurrence;
        }

        private string CreateSchemaWithEndDate(int schema, DateTime start, DateTime end)
        {
            return string.Format(Strings.RecurrenceSchemaWithStartAndEnd, GetSchemaString(schema), FormatDate(start), FormatDate(end));
        }

        private string CreateSchemaWithRepetition(int schema, DateTime start, int repetitions)
        {
            // The repetition count is passed as a plain number, not formatted, as the third
            // template argument.
            return string.Format(Strings.RecurrenceSchemaWithStartAndRepetitions, GetSchemaString(schema), FormatDate(start), repetitions);
        }

        [NotNull]
        private string GetSchemaString(int schema)
        {
            switch (schema)
            {
                case 0:
                    return Strings.RecurrenceSchemaDaily;
                case 1:
                    return Strings.RecurrenceSchemaWeekly;
                case 2:
                    return Strings.RecurrenceSchemaMonthly;
                case 3:
                    return Strings.RecurrenceSchemaYearly;
                default:
                    return string.Empty;
            }
        }

        private string FormatDate(DateTime date)
        {
            // The year is shown, so a start and an end in different years are told apart.
            return _dateFormatter.FormatDateTime(date, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short);
        }

        private readonly IDateFormatter _dateFormatter;
    }
}
