/*
 * List helper for plain responses, where the incoming token is itself the array of objects and is
 * returned unchanged.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmList
{
    public sealed class NormalXrmObjectListConverterHelper : IXrmObjectListConverterHelper
    {
        public JArray GetTheJArrayWhichContainsObjects(JToken originalJson)
        {
            return (JArray)originalJson;
        }
    }
}
