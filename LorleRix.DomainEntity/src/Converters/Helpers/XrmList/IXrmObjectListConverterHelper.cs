/*
 * Finds, inside a list's JSON, the array that holds its objects.
 */
namespace LorleRix.DomainEntity.Converters.Helpers.XrmList
{
    using Newtonsoft.Json.Linq;

    public interface IXrmObjectListConverterHelper
    {
        JArray GetTheJArrayWhichContainsObjects(JToken originalJson);
    }
}
