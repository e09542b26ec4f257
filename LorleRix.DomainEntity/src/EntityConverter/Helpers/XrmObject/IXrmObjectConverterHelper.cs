/*
 * Tells an entity converter where a record's fields live and how its object type is read.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmObject
{
    public interface IXrmObjectConverterHelper
    {
        JObject GetJObjectContainsFields(JObject originalJson);

        ObjectTypeName GetObjectTypeName(JObject jObject);
    }
}
