/*
 * Limits the day-of-month recurrence field on appointments to the range 1 through 31 by setting
 * its minimum and maximum. The object type and field name are passed to the base class.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentDayOfMonthFieldHandler : DatabaseExtendingFieldHandler
    {
        public AppointmentDayOfMonthFieldHandler()
            : base(ObjectTypeNames.Appointment, FieldNames.Recurrence.DayOfMonth)
        {
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.MinValue = 1;
            fieldDefinition.MaxValue = 31;
        }
    }
}
