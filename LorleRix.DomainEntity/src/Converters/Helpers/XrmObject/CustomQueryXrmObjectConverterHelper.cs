/*
 * Object helper for flat custom-query rows, whose fields sit directly on the object, so the object
 * is returned as its own field set. The type name comes from OBJECT_TYPE_FOR_CUSTOM_QUERY first,
 * then from OBJECTTYPE, and is null when neither is present.
 */
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers.XrmObject
{
    public sealed class CustomQueryXrmObjectConverterHelper : IXrmObjectConverterHelper
    {
        public JObject GetJObjectContainsFields(JObject originalJson)
        {
            return originalJson;
        }

        public ObjectTypeName GetObjectTypeName(JObject jObject)
        {
            JToken objectTypeToken;
            if (jObject.TryGetValue("OBJECT_TYPE_FOR_CUSTOM_QUERY", out objectTypeToken))
            {
                return new ObjectTypeName(objectTypeToken.Value<string>());
            }
            if (jObject.TryGetValue("OBJECTTYPE", out objectTypeToken))
            {
                return new ObjectTypeName(objectTypeToken.Value<string>());
            }
            return null;
        }
    }
}
