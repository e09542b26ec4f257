/*
 * Base class for virtual appointment fields that each mirror the one stored PeriodSchemaDistinct
 * field. Because of this, the daily, weekly, monthly and yearly variants all read and write the
 * same number. The class declares that field as its dependency, and every get, set, lock and right
 * check forwards to it through the dependent fields.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public abstract class AppointmentRecurrencePeriodSchemaDistinctFieldHandlerBase : VirtualFieldHandler<int?>
    {
        public override ObjectTypeName ObjectTypeName
        {
            get { return ObjectTypeNames.Appointment; }
        }

        /// <summary>
        /// Declares PeriodSchemaDistinct, the one field that every member below reads through the
        /// dependent fields.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Recurrence.PeriodSchemaDistinct);

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.MinValue = 1;
            fieldDefinition.MaxValue = int.MaxValue;

            FieldDefinition periodSchemeDistinctFieldDefinition;
            // If the schema has no PeriodSchemaDistinct definition, the display name is left
            // unchanged.
            if (objectTypeDefinition.Fields.TryGetValue(FieldNames.Recurrence.PeriodSchemaDistinct, out periodSchemeDistinctFieldDefinition))
            {
                fieldDefinition.DisplayName = periodSchemeDistinctFieldDefinition.DisplayName;
            }
        }

        /// <summary>
        /// Locking and rights copy those of the source field, so the virtual field is locked or
        /// editable exactly when the source is.
        /// </summary>
        public override bool IsLocked(IFieldHandlerField field)
        {
            return field.DependentFields.IsLocked(FieldNames.Recurrence.PeriodSchemaDistinct);
        }

        public override FieldRight GetRight(IFieldHandlerField field)
        {
            return field.DependentFields.GetRight(FieldNames.Recurrence.PeriodSchemaDistinct);
        }

        protected override int? GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return dependentFields.GetValue<int?>(FieldNames.Recurrence.PeriodSchemaDistinct);
        }

        /// <summary>
        /// Writing through any variant changes the shared stored value that all the other variants
        /// show.
        /// </summary>
        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, int? value)
        {
            dependentFields.SetValue(FieldNames.Recurrence.PeriodSchemaDistinct, value);
        }
    }
}
