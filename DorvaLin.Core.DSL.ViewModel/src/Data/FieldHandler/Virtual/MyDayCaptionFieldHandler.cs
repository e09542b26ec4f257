/*
 * Supplies the DefaultCaption of @myday summary entries by reading the MyDay Caption field as
 * text, with null as the fallback, and titles the field with the generic caption resource string.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  public class MyDayCaptionFieldHandler
      : SummaryObjectFieldHandler
  {
    public override FieldName FieldName
    {
      get
      {
        return FieldNames.DefaultCaption;
      }
    }

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
      fieldDefinition.DisplayName = Strings.FieldTitleCaption;
    }

    protected override string GetValue(IDataObject dataObject)
    {
      return GetStringFieldValue(dataObject, FieldNames.MyDay.Caption, null);
    }
  }
}
