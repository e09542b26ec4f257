/*
 * Specializes the shared permission-object conversion for GroupObject. It supplies "GID" as
 * OidFieldName and a new GroupObject to fill, and it adds no type-specific fields in either
 * direction.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    public class GroupConverter : PermissionObjectConverter
    {
        protected override string OidFieldName
        {
            get { return "GID"; }
        }

        protected override void WriteTypeSpecificFields(IPermissionObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
        }

        protected override IPermissionObject CreatePermissionObject()
        {
            return new GroupObject();
        }

        protected override void AddTypeSpecificFields(IPermissionObject permissionObject, JObject jObject)
        {
        }

        /// <summary>
        /// Only GroupObject itself matches; derived types are not claimed.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GroupObject);
        }
    }
}
