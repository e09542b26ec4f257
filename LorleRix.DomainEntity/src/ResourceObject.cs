/*
 * Permission object for a resource that always reports UserType.Resource and is read from JSON by
 * ResourceConverter. Equals and GetHashCode use the same five members, so equal instances hash
 * alike.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(ResourceConverter))]
    [PublicAPI]
    public class ResourceObject : PermissionObjectBase
    {
        [SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "Property usage is with string comparison")]
        private const string SUBTYPE_ROOM = "ROOM";

        public override UserType UserType => UserType.Resource;

        /// <summary>
        /// The comparison ignores case, so a Subtype of "room" or "Room" also counts; a null
        /// Subtype gives false.
        /// </summary>
        public bool IsRoom => string.Equals(Subtype, SUBTYPE_ROOM, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj)
        {
            var that = obj as ResourceObject;
            if (that == null)
            {
                return false;
            }

            return string.Equals(that.Description, Description) &&
                   string.Equals(that.DisplayName, DisplayName) &&
                   string.Equals(that.GGUID, GGUID) &&
                   string.Equals(that.EmailAddress, EmailAddress) &&
                   that.UserType == UserType;
        }

        public override int GetHashCode()
        {
            // Combines the hashes with a multiplier of 397; a null string contributes 0 instead of
            // throwing.
            return ((((((((Description?.GetHashCode() ?? 0) * 397) ^ (DisplayName?.GetHashCode() ?? 0)) * 397) ^ UserType.GetHashCode()) * 397) ^ (GGUID?.GetHashCode() ?? 0)) * 397) ^ (EmailAddress?.GetHashCode() ?? 0);
        }
    }
}
