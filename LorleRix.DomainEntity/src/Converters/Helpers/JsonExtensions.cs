/*
 * Extension methods that read a JToken as a nullable value or as a string, giving null instead of
 * throwing when the token is missing, is a JSON null, or cannot be converted to the requested
 * type.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters.Helpers
{
    internal static class JsonExtensions
    {
        public static TValue? ValueOrNull<TValue>(this JToken jToken) where TValue : struct
        {
            if (jToken == null || jToken.Type == JTokenType.Null)
            {
                return null;
            }
            // Any conversion exception, such as text that is not a number, is swallowed and turned
            // into null.
            try
            {
                return jToken.Value<TValue>();
            }
            catch
            {
                return null;
            }
        }

        public static string ValueOrNullString(this JToken jToken)
        {
            if (jToken == null || jToken.Type == JTokenType.Null)
            {
                return null;
            }
            try
            {
                return jToken.Value<string>();
            }
            catch
            {
                return null;
            }
        }
    }
}
