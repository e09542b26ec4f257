/*
 * Returns the rows array found in the first element of an array-shaped result; any later elements
 * are ignored.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmList
{
    public sealed class GwCustomQueryXrmObjectListConverterHelper : IXrmObjectListConverterHelper
    {
        public JArray GetTheJArrayWhichContainsObjects(JToken originalJson)
        {
            return ((JArray)originalJson)[0]["rows"].Value<JArray>();
        }
    }
}
