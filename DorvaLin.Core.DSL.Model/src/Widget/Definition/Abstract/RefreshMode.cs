using System.Runtime.Serialization;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// Each value equals the minutes in its name, for example FifteenMinutes is 15. Never is 0, so
    /// default(RefreshMode) is Never; Static and Default are other names for Never.
    /// </summary>
    public enum RefreshMode
    {
        [EnumMember(Value = "NEVER")]
        Never = 0,

        [EnumMember(Value = "FIVE_MINUTES")]
        FiveMinutes = 5,

        [EnumMember(Value = "TEN_MINUTES")]
        TenMinutes = 10,

        [EnumMember(Value = "FIFTEEN_MINUTES")]
        FifteenMinutes = 15,

        [EnumMember(Value = "THIRTY_MINUTES")]
        ThirtyMinutes = 30,

        [EnumMember(Value = "FORTYFIVE_MINUTES")]
        FortyFiveMinutes = 45,

        [EnumMember(Value = "SIXTY_MINUTES")]
        SixtyMinutes = 60,

        /// <summary>
        /// The evaluators' names for a value without a definition's refresh: not refreshed.
        /// </summary>
        Static = Never,
        Default = Never,
    }
}
