/*
 * Reflection helpers that read a call class's attributes, inherited ones included, and return path
 * strings, key/value dictionaries, the HTTP verb and the entity property name. Strings go through
 * Substitute. Substitute replaces each {Name} with the value of the call's property of that name,
 * searching from the concrete type up to object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using static System.String;

namespace LorleRix.Backend.Rest.Attributes
{
    internal static class RestAttributeExtensions
    {
        public static string GetStringAttribute <T>(this RestCallBase restCall) where T : StringAttribute
        {
            return
                restCall.GetType()
                        .GetTypeInfo()
                        .GetCustomAttributes(true)
                        .OfType<T>()
                        .Select(tAttribute => tAttribute.Value.Trim())
                        .FirstOrDefault()
                        .Substitute(restCall);
        }

        public static Dictionary<string, string> GetStringAttributes <T>(this RestCallBase restCall) where T : StringPairAttribute
        {
            #region Declare and Init Variables

            var resultDictionary = new Dictionary<string, string>();

            // The query is lazy, so the ContainsKey filter runs inside the loop. A later attribute
            // whose key was already added is skipped rather than making Add throw, but a key
            // dropped as empty can still be added by a later duplicate.
            var restCallAttributes =
                restCall.GetType()
                        .GetTypeInfo()
                        .GetCustomAttributes(true)
                        .OfType<T>() // Must be of Type T.
                        .Where(unknown => !resultDictionary.ContainsKey(unknown.Key)); // Key can only be added once!

            #endregion

            foreach (var attribute in restCallAttributes)
            {
                var substitutedValue = attribute.Value.Substitute(restCall);
                
                // The pair is kept unless ExcludeIfEmpty is set and the result is null or empty.
                // For example, "{Language}" with Language null becomes "", since Replace with null
                // deletes the placeholder.
                if (!attribute.ExcludeIfEmpty || !IsNullOrEmpty(substitutedValue))
                    resultDictionary.Add(attribute.Key, substitutedValue);
            }

            return resultDictionary;
        }

        public static HttpMethod GetMethodAnnotation(this RestCallBase restCall)
        {
            foreach (var result in restCall.GetType().GetTypeInfo().GetCustomAttributes(true).OfType<HttpMethodAttribute>().Select(tAttribute => tAttribute.Method))
            {
                return result;
            }

            // With no HttpMethodAttribute on the class or its bases, the result is GET.
            return HttpMethod.Get;
        }

        public static string GetRequestEntityNameAnnotation(this RestCallBase restCall)
        {
            return restCall.GetType().GetTypeInfo().GetCustomAttributes(true).OfType<EntityHttpMethodAttribute>().Select(tAttribute => tAttribute.EntityFieldName).FirstOrDefault();
        }

        public static string Substitute(this RestCallBase restCall, string value)
        {
            return value.Substitute(restCall);
        }

        private static string Substitute(this string value, RestCallBase restCall)
        {
            if (value == null)
                return null;

            var fields = restCall.GetInstanceFieldsWithStringValues();

            // Each property replaces its placeholder in turn, and placeholders with no matching
            // property stay as written. Example: "sessions/{SessionId}" with SessionId "42" gives
            // "sessions/42".
            return fields.Aggregate(value, (current, field) => current.Replace("{" + field.Key + "}", field.Value));
        }

        public static object GetPropertyValue(this RestCallBase restCall, string fieldName)
        {
            return fieldName?.FindPropertyInfo(restCall.GetType()).GetValue(restCall);
        }

        private static PropertyInfo FindPropertyInfo(this string name, System.Type type)
        {
            var typeInfo = type.GetTypeInfo();
            var member = typeInfo.GetDeclaredProperty(name);
            // Recurses to the base type when this level does not declare the name, so the most
            // derived declaration wins.
            return member ?? name.FindPropertyInfo(typeInfo.BaseType);
        }

        /// <summary>
        /// Walks from the most derived type to object, including private properties. If two classes
        /// in the chain declare the same name, the most derived one is used.
        /// </summary>
        private static Dictionary<string, string> GetInstanceFieldsWithStringValues(this RestCallBase restCall)
        {
            var result = new Dictionary<string, string>();
            var type = restCall.GetType();
            do
            {
                foreach (var field in type.GetTypeInfo().DeclaredProperties)
                {
                    // Static properties are read as well, and every getter runs on each
                    // substitution even when no placeholder uses it.
                    var value = field.GetValue(restCall);
                    if (!result.ContainsKey(field.Name))
                        result.Add(field.Name, value?.ToString());
                }

                type = type.GetTypeInfo().BaseType;
            } while (type != null);

            return result;
        }
    }
}
