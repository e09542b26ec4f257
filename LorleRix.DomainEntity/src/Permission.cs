using System;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// One owner's access right on a record, optionally in a role (JSON: RIGHTOWNERGGUID,
    /// ACCESSRIGHT, ROLE).
    /// </summary>
    [JsonConverter(typeof(PermissionConverter))]
    public class Permission : IEquatable<Permission>
    {
        /// <summary>
        /// The access rights; the values are those of DataObjectTypePermission.
        /// </summary>
        public enum Right
        {
            Private = -1,
            Undefinded = (int)DataObjectTypePermission.NO_ACCESS,
            Read = (int)DataObjectTypePermission.READ,
            Duplicate = 0x100,
            ReadChangeTimes = (int)DataObjectTypePermission.READ_CHANGE_TIMES,
            Edit = (int)DataObjectTypePermission.EDIT,
            Delete = (int)DataObjectTypePermission.DELETE,
            Full = (int)DataObjectTypePermission.FULL_ACCESS
        }

        public GUID RightOwnerGguid { get; set; }

        public Right AccessRight { get; set; }

        /// <summary>
        /// The role as tag ("ID" or "ID|Description"); null or empty for none.
        /// </summary>
        public string Role { get; set; }

        public bool HasRole()
        {
            return !PermissionRole.CreateFromTag(Role).IsEmpty;
        }

        public bool HasRole(string role)
        {
            return PermissionRole.CreateFromTag(Role).Equals(PermissionRole.CreateFromId(role));
        }

        public bool Equals(Permission other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return RightOwnerGguid == other.RightOwnerGguid && AccessRight == other.AccessRight && string.Equals(Role ?? string.Empty, other.Role ?? string.Empty);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Permission);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((RightOwnerGguid?.GetHashCode() ?? 0) * 397) ^ (int)AccessRight;
            }
        }
    }
}
