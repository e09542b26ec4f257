/*
 * Picks the DefaultIcon URL for a @myday entry from its object type and its MyDay SubType. Address
 * entries get a per-object icon whose variant depends on the subtype. Document entries with a
 * subtype get a file-type icon. Everything else gets the generic icon of its object type.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  /// <summary>
  /// Provides the DefaultIcon uri for @myday entries.
  /// </summary>
  public class MyDayIconFieldHandler
      : SummaryObjectFieldHandler
  {
    public override FieldName FieldName
    {
      get
      {
        return FieldNames.DefaultIcon;
      }
    }

    protected override string GetValue(IDataObject dataObject)
    {
      string subType = GetStringFieldValue(dataObject, FieldNames.MyDay.SubType, null);

      // Subtype comparisons ignore case. For example, an address with subtype "addresscompany"
      // gets the "company" variant, while a single-contact or unrecognized subtype gets no
      // variant.
      if (dataObject.ObjectTypeName == ObjectTypeNames.Address)
      {
        if (string.Equals(subType, "ADDRESSSINGLECONTACT", System.StringComparison.OrdinalIgnoreCase))
        {
          return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID, null);
        }

        if (string.Equals(subType, "ADDRESSCONTACTPERSON", System.StringComparison.OrdinalIgnoreCase))
        {
          return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID, "contactperson");
        }

        if (string.Equals(subType, "ADDRESSCOMPANY", System.StringComparison.OrdinalIgnoreCase))
        {
          return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID, "company");
        }

        return CrossIconUrls.CreateDataObjectIconUrl(dataObject.ObjectTypeName, dataObject.GGUID, null);
      }

      // A document without a subtype falls through to the object type icon.
      if (dataObject.ObjectTypeName == ObjectTypeNames.Document && !string.IsNullOrEmpty(subType))
      {
        return CrossIconUrls.CreateFileTypeIconUrl(subType);
      }

      return CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, null);
    }
  }
}
