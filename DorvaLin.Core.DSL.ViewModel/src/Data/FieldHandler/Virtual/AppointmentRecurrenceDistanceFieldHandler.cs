/*
 * Computes the recurrence interval as text from the period schema and its distinct count. A value
 * appears only when the schema is between 0 and 3 and the count is greater than 1. Example: schema
 * 2 with count 3 gives "3"; count 1 or schema 4 gives null.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AppointmentRecurrenceDistanceFieldHandler : ComputedFieldHandler<string>
    {
        /// <summary>
        /// Fixed field name for this virtual field.
        /// </summary>
        public override FieldName FieldName { get; } = "RECURRENCEDISTANCE";

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Recurrence.PeriodSchema, FieldNames.Recurrence.PeriodSchemaDistinct);

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            int? schema = dependentFields.GetValue<int?>(FieldNames.Recurrence.PeriodSchema);
            if (!schema.HasValue || !IsValidSchema(schema.Value))
            {
                return null;
            }

            int? distance = dependentFields.GetValue<int?>(FieldNames.Recurrence.PeriodSchemaDistinct);
            // A count of 1 or less yields null, so only intervals greater than one produce text.
            if (!distance.HasValue || distance.Value <= 1)
            {
                return null;
            }

            return distance.Value.ToString();
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Keeps whatever the base class sets up, then replaces the display name.
            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);

            fieldDefinition.DisplayName = Strings.RecurrenceDistanceDisplayName;
        }

        private bool IsValidSchema(int schema)
        {
            return 0 <= schema && schema <= 3;
        }
    }
}
