/*
 * Builds a POST to the query endpoint whose JSON body is {"query": "<SQL text>"}, fetching the
 * versions of one product. Each read of PostBody rebuilds the body. CreateQueryObject wraps the
 * text from CreateSqlQuery, which selects the Guid, version and not-supported columns, filters
 * with CreateWhereString and orders by position number, highest first.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using VelreRa.Util;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("query")]
  [HttpMethodPost("PostBody")]
  [HttpHeader("Content-Type", "application/json")]
  public class GetProductVersionsRestCall : XrmRestCall<DataObjectList>
  {
    private readonly GUID _productGuid;

    public GetProductVersionsRestCall(GUID productGuid)
    {
      _productGuid = productGuid;
    }

    private JObject PostBody => CreateQueryObject();

    private JObject CreateQueryObject()
    {
      var result = new JObject();
      result.Add("query", CreateSqlQuery());
      return result;
    }

    private JToken CreateSqlQuery()
    {
      var fields = StringUtil.Join(
        ",",
        FieldNames.Gguid,
        FieldNames.ProductVersion.Version,
        FieldNames.ProductVersion.NotSupported);
      var where = CreateWhereString();
      var order = $"{FieldNames.ProductVersion.PositionNumber} DESC";

      return $"SELECT {fields} FROM {ObjectTypeNames.ProductVersion} WHERE {where} ORDER BY {order}";
    }

    /// <summary>
    /// Matches versions owned by the product itself or by its parent. For product P the filter
    /// reads ProductGuid = P OR ProductGuid IN (the parent product Guid of the product row whose
    /// Guid is P), with P written in its hexadecimal form both times.
    /// </summary>
    private string CreateWhereString()
    {
      var leftSideString = $"{FieldNames.ProductVersion.ProductGuid} = {_productGuid.AsHexadecimal}";
      var rightSideString = $"{FieldNames.ProductVersion.ProductGuid} " +
                            $"IN (SELECT {FieldNames.Product.ItdParentProductGuid} " +
                            $"FROM {ObjectTypeNames.Product} " +
                            $"WHERE {FieldNames.Gguid} = {_productGuid.AsHexadecimal})";

      return $"{leftSideString} OR {rightSideString}";
    }
  }
}
