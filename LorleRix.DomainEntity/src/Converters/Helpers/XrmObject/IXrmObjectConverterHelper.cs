/*
 * Locates the JSON object that holds an object's fields and reads its object type name.
 */
namespace LorleRix.DomainEntity.Converters.Helpers.XrmObject
{
    using Newtonsoft.Json.Linq;

    public interface IXrmObjectConverterHelper
    {
        JObject GetJObjectContainsFields(JObject originalJson);

        ObjectTypeName GetObjectTypeName(JObject jObject);
    }
}
