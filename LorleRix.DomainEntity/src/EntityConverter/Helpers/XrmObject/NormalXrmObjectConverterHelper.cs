/*
 * Reads the standard record shape, with field values nested under fields and the type name under
 * objectType, which matches what XrmObjectConverterBase writes.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmObject
{
    public sealed class NormalXrmObjectConverterHelper : IXrmObjectConverterHelper
    {
        public JObject GetJObjectContainsFields(JObject originalJson)
        {
            return originalJson["fields"].Value<JObject>();
        }

        public ObjectTypeName GetObjectTypeName(JObject jObject)
        {
            return new ObjectTypeName(jObject["objectType"].Value<string>());
        }
    }
}
