using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.Framework.WebApp.Interop
{
    /// <summary>
    /// Values with a meaning of their own on the bridge (undefined, errors, interop objects, ...):
    /// JSON objects whose "type" member holds the tag of their WebAppInteropValueType.
    /// </summary>
    internal static class WebAppInteropValues
    {
        private const string KEY_TYPE = "type";
        private const string KEY_MESSAGE = "message";

        public static JToken Null => JValue.CreateNull();

        public static JToken Undefined => CreateSerializedValue(WebAppInteropValueType.Undefined);

        public static JObject CreateError(string message)
        {
            var error = CreateSerializedValue(WebAppInteropValueType.Error);
            error[KEY_MESSAGE] = message;
            return error;
        }

        public static JObject CreateSerializedValue(WebAppInteropValueType valueType)
        {
            return new JObject { [KEY_TYPE] = GetTag(valueType) };
        }

        /// <summary>
        /// True when the token is a value of the given type, such as a callback handed in by the
        /// page.
        /// </summary>
        public static bool IsSerializedValue(JToken token, WebAppInteropValueType valueType)
        {
            return token is JObject jObject
                   && jObject.TryGetValue(KEY_TYPE, out var typeToken)
                   && typeToken.Type == JTokenType.String
                   && (string) typeToken == GetTag(valueType);
        }

        private static string GetTag(WebAppInteropValueType valueType)
        {
            var name = valueType.ToString();
            return typeof(WebAppInteropValueType).GetField(name)?.GetCustomAttributes<EnumMemberAttribute>().FirstOrDefault()?.Value ?? name;
        }
    }
}
