/*
 * Specialises permission-object conversion for resources by supplying OID as the identifier field
 * name, creating ResourceObject instances and reading one extra field.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace LorleRix.DomainEntity.EntityConverter
{
    public class ResourceConverter : PermissionObjectConverter
    {
        protected override string OidFieldName => "OID";

        /// <summary>
        /// No extra fields are written here, so a Subtype read from SUBTYPE is not written back
        /// out.
        /// </summary>
        protected override void WriteTypeSpecificFields(IPermissionObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
        }

        protected override IPermissionObject CreatePermissionObject()
        {
            return new ResourceObject();
        }

        protected override void AddTypeSpecificFields(IPermissionObject permissionObject, JObject jObject)
        {
            permissionObject.Subtype = jObject.Value<string>("SUBTYPE");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ResourceObject);
        }
    }
}
