/*
 * Kinds of sync permission owner. StringEnumConverter and EnumMember write them to JSON as USER,
 * RESOURCE, ADDRESS or EMAILADDRESS instead of 0 to 3.
 */
namespace LorleRix.DomainEntity
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SyncPermissionOwnerType
    {
        [EnumMember(Value = "USER")]
        User = 0,

        [EnumMember(Value = "RESOURCE")]
        Resource = 1,

        [EnumMember(Value = "ADDRESS")]
        Address = 2,

        [EnumMember(Value = "EMAILADDRESS")]
        EmailAddress = 3,
    }
}
