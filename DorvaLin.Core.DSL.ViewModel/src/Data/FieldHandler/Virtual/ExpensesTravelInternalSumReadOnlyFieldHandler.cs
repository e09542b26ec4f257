/*
 * Exposes the Expenses internal sum a second time as a read-only computed field. The value is
 * passed through unchanged from the InternalSum field, and the field definition is marked
 * read-only and takes over the display name of InternalSum.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  [VirtualFieldHandler]
  public class ExpensesTravelInternalSumReadOnlyFieldHandler
      : ComputedFieldHandler<decimal?>
  {
    public override ObjectTypeName ObjectTypeName
    {
      get
      {
        return ObjectTypeNames.Expenses;
      }
    }

    public override FieldName FieldName
    {
      get
      {
        return FieldNames.Expenses.InternalSumReadOnly;
      }
    }

    protected override decimal? GetValue(IDataObject dataObject, IDependentFields dependentFields)
    {
      return dependentFields.GetValue<decimal?>(FieldNames.Expenses.InternalSum);
    }

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
      base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
      // Assigned after the base call, so the read-only right replaces whatever right the base
      // definition set.
      fieldDefinition.Right = FieldRight.Read;
      // copy display name from separate Egal custom field.
      FieldDefinition internalSumFieldDefinition;
      // If InternalSum is not defined on the object type, the display name stays as the base left
      // it.
      if (objectTypeDefinition.Fields.TryGetValue(FieldNames.Expenses.InternalSum, out internalSumFieldDefinition))
      {
        fieldDefinition.DisplayName = internalSumFieldDefinition.DisplayName;
      }
    }

    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
        FieldNames.Expenses.InternalSum);
  }
}
