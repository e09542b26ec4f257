/*
 * Attaches a choice list to the appointment's stored recurrence period schema field, so the raw
 * codes 0 to 3 show as daily, weekly, monthly and yearly labels.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrencePeriodSchemaFieldHandler : DatabaseExtendingFieldHandler
    {
        public AppointmentRecurrencePeriodSchemaFieldHandler()
            : base(ObjectTypeNames.Appointment, FieldNames.Recurrence.PeriodSchema)
        {
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
            // ZeroToOne allows the schema to be left empty, and the printable recurrence text
            // treats an empty schema as no recurrence.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;
        }

        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            // These codes must stay the same as the range check and the label switch in the
            // printable recurrence schema handler.
            yield return new PossibleValue(0, Strings.RecurrenceSchemaDaily);
            yield return new PossibleValue(1, Strings.RecurrenceSchemaWeekly);
            yield return new PossibleValue(2, Strings.RecurrenceSchemaMonthly);
            yield return new PossibleValue(3, Strings.RecurrenceSchemaYearly);
        }
    }
}
