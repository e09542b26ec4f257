/*
 * Supplies the user-specific parts of the shared permission-object conversion. Users are
 * identified by the OID field, carry an address-record GUID plus IsNull and ADMINISTRATOR flags,
 * and have no elements, so both element hooks are empty. The generic base lets subtypes of
 * UserObject reuse this logic, while the concrete UserConverter only creates a new UserObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public abstract class UserConverter<TUserObject> : PermissionObjectConverter<TUserObject> where TUserObject : UserObject
    {
        protected override string OidFieldName => "OID";

        protected override void WriteTypeSpecificFields(TUserObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
            // The address-record GUID is written only when it is set, and then as a string; IsNull
            // and ADMINISTRATOR are always written.
            if (permissionObject.GGUIDOfAddressRecord != null)
            {
                writer.WritePropertyName("GGUIDOFADDRESSRECORD");
                serializer.Serialize(writer, permissionObject.GGUIDOfAddressRecord.ToString());
            }
            writer.WritePropertyName("IsNull");
            serializer.Serialize(writer, permissionObject.IsNull);
            writer.WritePropertyName("ADMINISTRATOR");
            serializer.Serialize(writer, permissionObject.Administrator);
        }

        protected override void WriteTypeSpecificElements(TUserObject permissionObject, JsonWriter writer, JsonSerializer serializer)
        {
            // This empty function is intentionally.
            // Because there are no elements of a user.
        }

        protected override void ReadTypeSpecificFields(TUserObject permissionObject, JObject jObject)
        {
            // A null target is skipped and nothing is read.
            if (permissionObject != null)
            {
                string guidAsString = jObject.Value<string>("GGUIDOFADDRESSRECORD");
                GUID guidOfAddressRecord;
                // An empty or unparsable GUID leaves the object's current value in place instead
                // of failing.
                if (!string.IsNullOrEmpty(guidAsString) && GUID.TryParse(guidAsString, out guidOfAddressRecord))
                {
                    permissionObject.GGUIDOfAddressRecord = guidOfAddressRecord;
                }
                permissionObject.IsNull = jObject.Value<bool>("IsNull");
                // A missing or null ADMINISTRATOR reads as false.
                permissionObject.Administrator = jObject["ADMINISTRATOR"]?.Value<bool?>() ?? false;
            }
        }

        protected override void ReadTypeSpecificElements(TUserObject permissionObject, JObject jObject)
        {
            // This empty function is intentionally.
            // Because there are no elements of a user.
        }
    }

    public class UserConverter : UserConverter<UserObject>
    {
        protected override UserObject CreatePermissionObject()
        {
            return new UserObject();
        }
    }
}
