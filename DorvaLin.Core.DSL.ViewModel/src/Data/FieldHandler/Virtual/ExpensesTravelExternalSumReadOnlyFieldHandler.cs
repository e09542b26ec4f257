/*
 * Mirrors an expense's external sum on the Gw backend into a separate field that is marked
 * read-only. GetValue returns the external sum unchanged. ExtendFieldDefinition restricts the
 * field's right to Read and copies the ExternalSum title when that field exists on the object
 * type.
 */
using DorvaLin.Core.DSL.Model.Data;

using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ExpensesTravelExternalSumReadOnlyFieldHandler : ComputedFieldHandler<decimal?>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

        public override FieldName FieldName => FieldNames.Expenses.ExternalSumReadOnly;

        protected override decimal? GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // A missing sum stays null; the value is not changed or converted.
            return dependentFields.GetValue<decimal?>(FieldNames.Expenses.ExternalSum);
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Overriden to get the display name from ExternalSum field.

            base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);

            // Set the field as ReadOnly
            fieldDefinition.Right = FieldRight.Read;

            // The title is copied only when ExternalSum is defined; otherwise the display name
            // keeps whatever the base call set.
            if (objectTypeDefinition.Fields.TryGetValue(FieldNames.Expenses.ExternalSum, out var field))
            {
                fieldDefinition.DisplayName = field.DisplayName;
            }
        }

        /// <summary>
        /// ExternalSum is the only dependency, since it is the only field GetValue reads.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.Expenses.ExternalSum);
    }
}
