using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A CRM user, optionally tied to an address record.
    /// </summary>
    [JsonConverter(typeof(UserConverter))]
    public class UserObject : PermissionObjectBase, IUserObject
    {
        public override UserType UserType => UserType.User;

        public GUID GGUIDOfAddressRecord { get; set; }

        public bool HasAddress => GGUIDOfAddressRecord != null;

        public bool IsNull { get; set; }

        public bool Administrator { get; set; }

        /// <summary>
        /// A partial address record holding only the id of the user's address; null without one.
        /// </summary>
        public IDataObject GetAddressDataObject()
        {
            if (!HasAddress)
            {
                return null;
            }
            var addressDataObject = new DataObject(ObjectTypeNames.Address);
            addressDataObject.SetField(FieldNames.Gguid, GGUIDOfAddressRecord.ToString());
            return addressDataObject;
        }

        public override bool Equals(object obj)
        {
            return obj is UserObject other && GetType() == other.GetType() && Equals(GGUID, other.GGUID) && string.Equals(EmailAddress, other.EmailAddress) && string.Equals(DisplayName, other.DisplayName);
        }

        public override int GetHashCode()
        {
            return GGUID?.GetHashCode() ?? 0;
        }
    }
}
