/*
 * Computes the lead summary description as a copy of the lead status value, shown under the shared
 * description title. The status is the only declared dependency, and the value is read through the
 * dependent fields rather than from the data object itself.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  /// <summary>
  /// The lead summary description repeats the lead status text.
  /// </summary>
  [VirtualFieldHandler]
  public class LeadSummaryDescriptionFieldHandler
      : ComputedFieldHandler<string>
  {
    public override ObjectTypeName ObjectTypeName
    {
      get
      {
        return ObjectTypeNames.Lead;
      }
    }

    public override FieldName FieldName
    {
      get
      {
        return FieldNames.Lead.SummaryDescription;
      }
    }

    #region extend field definition

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
      // Uses the shared description title regardless of the object type.
      fieldDefinition.DisplayName = Strings.FieldTitleDescription;
    }
    #endregion

    protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
    {
      // Returns the status value unchanged, so the text follows whatever the status handler
      // produces, and a null status gives a null description.
      return dependentFields.GetValue<string>(FieldNames.Lead.Status);
    }

    /// <summary>
    /// This must list every field GetValue reads, and here the status is the only one.
    /// </summary>
    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
        FieldNames.Lead.Status);
  }
}
