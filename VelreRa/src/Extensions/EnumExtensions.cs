using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace VelreRa.Extensions
{
    /// <summary>
    /// Writes enum values as the server expects them. Added for LorleRix.DomainEntity (part 027),
    /// whose converters call it; the counterpart of EnumValueExtensions.ToEnumValue.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The value of the member's EnumMember attribute, else the member name; a value that is
        /// no named member gives its number as text.
        /// </summary>
        public static string ToStringValue(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetTypeInfo().GetDeclaredField(name);
            var enumMember = field?.GetCustomAttribute<EnumMemberAttribute>();
            return enumMember?.Value ?? name;
        }
    }
}
