/*
 * Handles a result shaped as an object with a rows property and returns that rows array as the
 * object list.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmList
{
    public sealed class OpenCustomQueryXrmObjectListConverterHelper : IXrmObjectListConverterHelper
    {
        public JArray GetTheJArrayWhichContainsObjects(JToken originalJson)
        {
            return ((JObject)originalJson)["rows"].Value<JArray>();
        }
    }
}
