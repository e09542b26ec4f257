/*
 * Monthly view of the shared period-scheme-distinct value. It holds the same number as the other
 * variants but adds a month unit to its definition.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrencePeriodSchemaDistinctMonthlyFieldHandler : AppointmentRecurrencePeriodSchemaDistinctFieldHandlerBase
    {
        public override FieldName FieldName
        {
            get { return "PERIODSCHEMEDISTINCT_MONTHLY"; }
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Calling the base first keeps the range of one to int.MaxValue and the copied display
            // name; only the unit is added here.
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
            fieldDefinition.Unit = Strings.DurationUnitMonthSingularPlural;
        }
    }
}
