using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.EntityConverter
{
    /// <summary>
    /// Converts a JSON object from a server response to an <see cref="IUser"/> instance.
    /// </summary>
    public class UserConverter : PermissionObjectConverter
    {
        /// <summary>
        /// The OID field name of the current object.
        /// </summary>
        protected override string OidFieldName => "OID";

        /// <summary>
        /// Appends user-specific properties.
        /// </summary>
        /// <param name="permissionObject">The current instance.</param>
        /// <param name="writer">The current <see cref="JsonWriter"/> instance.</param>
        /// <param name="serializer">The current <see cref="JsonSerializer"/> instance.</param>
        protected override void WriteTypeSpecificFields(IPermissionObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
            // Any permission object that is not a UserObject gets no extra fields.
            var userObject = permissionObject as UserObject;

            // The address record identifier is written only when set, and as its string form.
            if (userObject?.GGUIDOfAddressRecord != null)
            {
                writer.WritePropertyName("GGUIDOFADDRESSRECORD");
                serializer.Serialize(writer, userObject.GGUIDOfAddressRecord.ToString());
            }

            if (userObject != null)
            {
                writer.WritePropertyName("IsNull");
                serializer.Serialize(writer, userObject.IsNull);
                writer.WritePropertyName("ADMINISTRATOR");
                serializer.Serialize(writer, userObject.Administrator);
            }
        }

        /// <summary>
        /// Returns a new <see cref="IUser"/> instance.
        /// </summary>
        /// <returns>A new <see cref="IUser"/> instance.</returns>
        protected override IPermissionObject CreatePermissionObject()
        {
            return new UserObject();
        }

        /// <summary>
        /// Converts user-specific properties.
        /// </summary>
        /// <param name="permissionObject">The current instance.</param>
        /// <param name="jObject">The <see cref="JObject"/> of the server response that should be converted.</param>
        protected override void AddTypeSpecificFields(IPermissionObject permissionObject, JObject jObject)
        {
            var userObject = permissionObject as UserObject;

            if (userObject != null)
            {
                // A missing or empty identifier leaves the existing value untouched; malformed
                // text throws in GUID.Parse.
                var ggguid = jObject.Value<string>("GGUIDOFADDRESSRECORD");
                if (!string.IsNullOrEmpty(ggguid))
                {
                    userObject.GGUIDOfAddressRecord = GUID.Parse(ggguid);
                }

                // A missing "IsNull" reads as false.
                userObject.IsNull = jObject.Value<bool>("IsNull");
                // A missing or null "ADMINISTRATOR" reads as false.
                userObject.Administrator = jObject["ADMINISTRATOR"]?.Value<bool?>() ?? false;
            }
        }

		/// <internalRef/>
		/// <seealso cref="JsonConverter.CanConvert"/>
		public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(UserObject);
        }
    }
}
