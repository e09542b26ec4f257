/*
 * Adjusts the definition of the existing appointment recurrence field for period alarm days. The
 * base class receives the object type and field name, and this class only sets the allowed range
 * and the unit.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrencePeriodAlarmDaysFieldHandler : DatabaseExtendingFieldHandler
    {
        public AppointmentRecurrencePeriodAlarmDaysFieldHandler()
            : base(ObjectTypeNames.Appointment, FieldNames.Recurrence.PeriodAlarmDays)
        {
        }

        public override void ExtendFieldDefinition(
            FieldDefinition fieldDefinition,
            ObjectTypeDefinition objectTypeDefinition)
        {
            // The smallest allowed value is one day, and the upper bound is the largest int.
            fieldDefinition.MinValue = 1;
            fieldDefinition.MaxValue = int.MaxValue;
            fieldDefinition.Unit = Strings.DurationUnitDaySingularPlural;
        }
    }
}
