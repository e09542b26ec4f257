using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace VelreRa.Extensions
{
    /// <summary>
    /// Reads enum values from text as the server sends them: by member name or by the value of
    /// its EnumMember attribute, ignoring case.
    /// </summary>
    public static class EnumValueExtensions
    {
        /// <summary>
        /// Unknown, null or empty text gives default(T): null for a nullable enum.
        /// </summary>
        public static T ToEnumValue<T>(this string value)
        {
            var enumValue = value.ToEnumValue(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            return enumValue == null ? default(T) : (T) enumValue;
        }

        /// <summary>
        /// Null for unknown, null or empty text.
        /// </summary>
        public static object ToEnumValue(this string value, Type enumType)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            var member = enumType.GetTypeInfo().DeclaredFields
                .Where(field => field.IsStatic && field.IsPublic)
                .FirstOrDefault(field => string.Equals(field.Name, value, StringComparison.OrdinalIgnoreCase)
                                         || string.Equals(field.GetCustomAttribute<EnumMemberAttribute>()?.Value, value, StringComparison.OrdinalIgnoreCase));

            return member?.GetValue(null);
        }
    }
}
