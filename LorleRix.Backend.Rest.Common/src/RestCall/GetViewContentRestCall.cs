/*
 * Reads one page of a view's content for an object type. Whether Fields is set decides between
 * list and full items in the path, and the search, fields and paging values go out as query
 * parameters.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectType}/view/{Gguid}/{ItemType}")]
  [QueryParameter("search", "{SearchTerm}")]
  [QueryParameter("fields", "{FieldsAsList}")]
  [QueryParameter("entries-per-page", "{EntriesPerPage}")]
  [QueryParameter("page", "{Page}")]
  public class GetViewContentRestCall : XrmRestCall<DataObjectList>
  {
    private string ObjectType { get; }

    private string Gguid { get; }

    public string SearchTerm { get; set; }

    public IEnumerable<string> Fields { get; set; }

    /// <summary>
    /// A null Fields sends an empty fields value.
    /// </summary>
    private string FieldsAsList => Fields != null ? string.Join(",", Fields) : string.Empty;

    /// <summary>
    /// Any non-null Fields, even an empty list, selects "list"; only null gives "full".
    /// </summary>
    public string ItemType => Fields != null ? "list" : "full";

    public int Page { get; set; } = 1;

    public int EntriesPerPage { get; set; } = 100;

    public GetViewContentRestCall(
      string objectType,
      string gguid)
    {
      ObjectType = objectType;
      Gguid = gguid;
    }
  }
}
