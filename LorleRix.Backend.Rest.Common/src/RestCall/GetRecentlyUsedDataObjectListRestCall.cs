/*
 * Requests the recently used records of one object type. Fields and Query are set after
 * construction and become the fields and where-string query values when the request is built.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectType}/recent/list")]
  [QueryParameter("fields", "{FieldsAsList}")]
  [QueryParameter("where-string", "{WhereString}")]
  public class GetRecentlyUsedDataObjectListRestCall : XrmRestCall<DataObjectList>
  {
    private string ObjectType { get; }

    private readonly IFilterStringBuilder _filterStringBuilder;

    public GetRecentlyUsedDataObjectListRestCall(IFilterStringBuilder filterStringBuilder, string objectType)
    {
      ObjectType = objectType;
      _filterStringBuilder = filterStringBuilder;
    }

    public IEnumerable<string> Fields { get; set; }

    /// <summary>
    /// When Fields is unset, an empty fields value is sent instead of failing.
    /// </summary>
    private string FieldsAsList => Fields != null ? string.Join(",", Fields) : string.Empty;

    public Query Query { get; set; }

    /// <summary>
    /// A missing Query passes a null filter, and the middle argument is always null.
    /// </summary>
    public string WhereString => _filterStringBuilder.Build(Query?.Filter, null, ObjectType);
  }
}
