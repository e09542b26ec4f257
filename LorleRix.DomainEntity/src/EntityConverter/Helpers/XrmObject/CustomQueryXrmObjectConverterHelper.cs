/*
 * Handles flat custom query records whose field values sit at the top level of the object. The
 * whole object is therefore returned as the field container, so the type key also becomes a field.
 */
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;


namespace LorleRix.DomainEntity.EntityConverter.Helpers.XrmObject
{
    public sealed class CustomQueryXrmObjectConverterHelper : IXrmObjectConverterHelper
    {
        public const string CUSTOM_QUERY_OBJECT_TYPE_FIELD_NAME = "OBJECT_TYPE_FOR_CUSTOM_QUERY";
        public const string CUSTOM_QUERY_RECORD_GGUID_FIELD_NAME = "RecordGGUIDForQuery";

        public JObject GetJObjectContainsFields(JObject originalJson)
        {
            return originalJson;
        }

        /// <summary>
        /// Looks for OBJECT_TYPE_FOR_CUSTOM_QUERY first, then OBJECTTYPE, and returns null when
        /// neither key exists.
        /// </summary>
        public ObjectTypeName GetObjectTypeName(JObject jObject)
        {
            if (jObject.TryGetValue(CUSTOM_QUERY_OBJECT_TYPE_FIELD_NAME, out JToken value))
            {
                return new ObjectTypeName(value.Value<string>());
            }

            if (jObject.TryGetValue("OBJECTTYPE", out value))
            {
                return new ObjectTypeName(value.Value<string>());
            }

            return null;
        }
    }
}
