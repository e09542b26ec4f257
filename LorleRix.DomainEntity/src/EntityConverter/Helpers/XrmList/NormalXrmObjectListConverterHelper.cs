/*
 * Handles the plain case, where the token itself is the array of objects, and returns it
 * unchanged.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmList
{
    public sealed class NormalXrmObjectListConverterHelper : IXrmObjectListConverterHelper
    {
        public JArray GetTheJArrayWhichContainsObjects(JToken originalJson)
        {
            return (JArray)originalJson;
        }
    }
}
