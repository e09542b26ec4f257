using System.Text.RegularExpressions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  /// <summary>
  /// Provides the summary description of individual @myday entries.
  /// </summary>
  public class MyDayDescriptionFieldHandler
      : SummaryObjectFieldHandler
  {
    public override FieldName FieldName
    {
      get
      {
        return FieldNames.DefaultDescription;
      }
    }

    public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
    {
      fieldDefinition.DisplayName = Strings.FieldTitleDescription;
    }

    protected override string GetValue(IDataObject dataObject)
    {
      // the reason is preferred as description; the description is used only when no reason is set.
      string reason = GetStringFieldValue(dataObject, FieldNames.MyDay.Reason, null);
      if (!string.IsNullOrWhiteSpace(reason))
      {
        return RemoveLineFeeds(reason);
      }

      return RemoveLineFeeds(GetStringFieldValue(dataObject, FieldNames.MyDay.Description, null));
    }

    private static string RemoveLineFeeds(string reason)
    {
      // Runs of CRLF pairs collapse into one space; a lone CR or LF stays. The description can be
      // null when no fallback value exists.
      if (reason == null)
      {
        return null;
      }

      return Regex.Replace(reason, @"(\r\n)+", " ").Trim();
    }
  }
}
