/*
 * Client kinds with the EnumMember names WEB, MOBILE and WATCH; Unknown, at 0, has no such name.
 */
namespace LorleRix.DomainEntity
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    public enum TargetClient
    {
        Unknown,

        [EnumMember(Value = "WEB")]
        Web,

        [EnumMember(Value = "MOBILE")]
        Mobile,

        [EnumMember(Value = "WATCH")]
        Watch,
    }
}
