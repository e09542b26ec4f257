/*
 * Locates the array of entity objects inside a list response's JSON.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmList
{
    public interface IXrmObjectListConverterHelper
    {
        JArray GetTheJArrayWhichContainsObjects(JToken originalJson);
    }
}
