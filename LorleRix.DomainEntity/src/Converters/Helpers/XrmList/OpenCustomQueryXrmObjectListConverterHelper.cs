/*
 * List helper for responses that are a JSON object with the objects in its "rows" array, which is
 * returned.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmList
{
    public sealed class OpenCustomQueryXrmObjectListConverterHelper : IXrmObjectListConverterHelper
    {
        public JArray GetTheJArrayWhichContainsObjects(JToken originalJson)
        {
            return (JArray)((JObject)originalJson)["rows"];
        }
    }
}
