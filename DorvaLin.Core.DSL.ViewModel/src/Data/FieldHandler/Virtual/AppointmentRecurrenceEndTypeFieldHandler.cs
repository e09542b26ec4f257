/*
 * Virtual int field choosing how an appointment's recurrence ends: 0 for a number of appointments,
 * 1 for an end date. Reading prefers a temporary value stored on a saving data object. Otherwise
 * it derives the choice from which recurrence end field is filled. Writing only stores that
 * temporary value; it never changes the end date or count fields.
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
    public class AppointmentRecurrenceEndTypeFieldHandler : VirtualFieldHandler<int?>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

        public override FieldName FieldName => "RECURRENCEENDTYPE";

        /// <summary>
        /// No dependencies: GetValue reads the recurrence fields directly from the data object.
        /// </summary>
        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = string.Empty;
            // Exactly one of the two values built below must be chosen.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
        }

        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            yield return new PossibleValue(0, Strings.RecurrenceEndByNumberOfAppointments);
            yield return new PossibleValue(1, Strings.RecurrenceEndByDate);
        }

        protected override int? GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // The int pattern fails for a stored null, so a cleared temporary value falls through
            // to the derived choice.
            if (dataObject is ISavingDataObject savingDataObject && savingDataObject.GetTemporaryValue((string) FieldName) is int intValue)
            {
                return intValue;
            }

            // The end date is checked first, so when both end date and count are set the result is
            // 1.
            if (dataObject.GetField<System.DateTime?>(FieldNames.Recurrence.PeriodEnd).HasValue)
            {
                return 1;
            }

            if (dataObject.GetField<int?>(FieldNames.Recurrence.PeriodN).HasValue)
            {
                return 0;
            }

            return null;
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, int? value)
        {
            // On data objects that are not saving objects, the assigned value is discarded.
            if (dataObject is ISavingDataObject savingDataObject)
            {
                savingDataObject.SetTemporaryValue((string) FieldName, value);
            }
        }
    }
}
