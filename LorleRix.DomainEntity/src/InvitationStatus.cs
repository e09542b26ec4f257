/*
 * Invitation states that JSON carries as uppercase strings instead of numbers, because
 * StringEnumConverter honours each member's EnumMember value.
 */
namespace LorleRix.DomainEntity
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [JsonConverter(typeof(StringEnumConverter))]
    public enum InvitationStatus
    {
        /// <summary>
        /// Unknown, at 0, is also the value of an unset field.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        [EnumMember(Value = "ORGANIZER")]
        Organizer = 1,

        [EnumMember(Value = "TENTATIVE")]
        Tentative = 2,

        [EnumMember(Value = "ACCEPT")]
        Accept = 3,

        [EnumMember(Value = "DECLINE")]
        Decline = 4,

        [EnumMember(Value = "NORESPONSERECEIVED")]
        NoResponseReceived = 5,

        [EnumMember(Value = "UNINVITE")]
        Uninvite = 6,

        /// <summary>
        /// The user variants, 7 to 9, mirror Accept, Tentative and Decline (3, 2 and 4), but in a
        /// different order.
        /// </summary>
        [EnumMember(Value = "USERACCEPT")]
        UserAccept = 7,

        [EnumMember(Value = "USERTENTATIVE")]
        UserTentative = 8,

        [EnumMember(Value = "USERDECLINE")]
        UserDecline = 9,
    }
}
