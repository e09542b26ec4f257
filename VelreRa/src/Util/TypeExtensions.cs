/*
 * Detects closed Nullable<T> types and unwraps them: int? counts as nullable and gives int, while
 * string does not and is returned unchanged.
 */
using System;
using System.Reflection;

namespace VelreRa.Util
{
    public static class TypeExtensions
    {
        public static bool IsNullable(this Type type)
        {
            return type.GetTypeInfo().IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        public static Type GetNonNullableType(this Type type)
        {
            return type.IsNullable() ? Nullable.GetUnderlyingType(type) : type;
        }
    }
}
