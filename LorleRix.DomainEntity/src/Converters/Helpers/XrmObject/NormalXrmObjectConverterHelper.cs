/*
 * Object helper for the standard shape, where fields sit under "fields" and the type name is the
 * string in "objectType".
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmObject
{
    public sealed class NormalXrmObjectConverterHelper : IXrmObjectConverterHelper
    {
        public JObject GetJObjectContainsFields(JObject originalJson)
        {
            return (JObject)originalJson["fields"];
        }

        public ObjectTypeName GetObjectTypeName(JObject jObject)
        {
            return new ObjectTypeName(jObject["objectType"].Value<string>());
        }
    }
}
