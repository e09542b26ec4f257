/*
 * Picks where a list response keeps its objects: a JSON object means the "rows" property, an array
 * whose first element has "types" means that element's rows, and any other array is used as is.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmList
{
    public sealed class XrmObjectListConverterHelperFactory
    {
        public IXrmObjectListConverterHelper CreateHelper(JToken json)
        {
            if (json is JObject)
            {
                return new OpenCustomQueryXrmObjectListConverterHelper();
            }
            var ajson = json as JArray;
            if (ajson.HasValues && ((JObject)ajson[0])["types"] != null)
            {
                return new GwCustomQueryXrmObjectListConverterHelper();
            }
            return new NormalXrmObjectListConverterHelper();
        }
    }
}
