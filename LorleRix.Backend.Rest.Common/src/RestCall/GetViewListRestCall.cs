/*
 * Requests the views defined for an object type, optionally filtered by view kind and limited per
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectType}/view/list")]
  [QueryParameter("view-kind", "{ViewKinds}")]
  [QueryParameter("entries-per-page", "{EntriesPerPage}")]
  public class GetViewListRestCall : XrmRestCall<IViewObjectList>
  {
    public string ObjectType { get; }

    public string ViewKinds { get; }

    /// <summary>
    /// This is null when the caller gives no limit.
    /// </summary>
    public int? EntriesPerPage { get; }
    
    public GetViewListRestCall(
      ObjectTypeName objectTypeName,
      IList<string> viewKinds = null,
      int? entriesPerPage = null)
    {
      ObjectType = objectTypeName;
      // A null or empty kinds list leaves ViewKinds null; otherwise a list such as [a, b] becomes
      // "a,b".
      if (viewKinds != null && viewKinds.Any())
        ViewKinds = string.Join(",", viewKinds);
      EntriesPerPage = entriesPerPage;
    }
  }
}
