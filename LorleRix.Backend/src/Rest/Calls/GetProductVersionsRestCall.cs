using System;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using VelreRa.Util;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Rest Call um die verfügbaren Produktversionen abzurufen.
    /// </summary>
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

        /// <summary>
        /// Postobjekt für den Call auf /query.
        /// </summary>
        private JObject PostBody => CreateQueryObject();

        private JObject CreateQueryObject()
        {
            return new JObject
            {
                {"query", CreateSqlQuery()}
            };
        }

        /// <summary>
        /// Query, aufgebaut als string, für genau diesen query.
        /// </summary>
        private JToken CreateSqlQuery()
        {
            // Only the guid, version and not-supported fields are selected.
            var selectList = StringUtil.Join(",", 
                FieldNames.Gguid, 
                FieldNames.ProductVersion.Version, 
                FieldNames.ProductVersion.NotSupported);

            var whereString = CreateWhereString();

            // Highest position number first.
            var orderBy = $"{FieldNames.ProductVersion.PositionNumber} DESC";

            return $"SELECT {selectList} FROM {ObjectTypeNames.ProductVersion} WHERE {whereString} ORDER BY {orderBy}";
        }

        /// <summary>
        /// Erzeugt den where-string um die Produktversionen mit den gegebenen 
        /// Produktversionseigenschaften zu bekommen.
        /// </summary>
        private string CreateWhereString()
        {
            // The GUID is inserted in hexadecimal form straight into the SQL text.
            var allVersionsOfThisProduct = $"{FieldNames.ProductVersion.ProductGuid} = {_productGuid.AsHexadecimal}";

            // The product versions which belong to the parent-Product of the product in question.
            var allVersionsOfParentProduct = $@"{FieldNames.ProductVersion.ProductGuid} " +
                                       $@"IN (SELECT {FieldNames.Product.ItdParentProductGuid} " +
                                       $@"FROM {ObjectTypeNames.Product} WHERE {FieldNames.Gguid} = {_productGuid.AsHexadecimal})";

            // The product's own versions and those of its parent product are both returned, joined
            // with OR.
            return allVersionsOfThisProduct + " OR " + allVersionsOfParentProduct;
        }
    }
}
