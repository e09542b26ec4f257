/*
 * Link directions with the same values as LinkDirection. Their EnumMember names, BIDIRECTIONAL,
 * LEFT_TO_RIGHT and RIGHT_TO_LEFT, take effect only where a string enum converter is used;
 * BIDIRECTIONAL also matches the default direction of OpenDescriptionLinkAttributeJsonConverter.
 */
namespace LorleRix.DomainEntity
{
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    public enum LinkTableDirection
    {
        [EnumMember(Value = "BIDIRECTIONAL")]
        Bidirectional = (int)LinkDirection.Bidirectional,

        [EnumMember(Value = "LEFT_TO_RIGHT")]
        LeftToRight = (int)LinkDirection.SourceToTarget,

        [EnumMember(Value = "RIGHT_TO_LEFT")]
        RightToLeft = (int)LinkDirection.TargetToSource,
    }
}
