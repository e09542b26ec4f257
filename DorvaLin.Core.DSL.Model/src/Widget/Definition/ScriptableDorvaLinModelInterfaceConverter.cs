/*
 * WriteJson lists the object's public instance properties and sends each value through
 * TryGetScriptValue. That method unwraps property wrappers recursively until it reaches a plain
 * value or drops the key. IsGenericSubclassOf lets that step recognise the generic
 * ScriptableProperty and AbstractValueProperty bases at run time, whatever their type argument.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition
{
    /// <summary>
    /// Writes a widget definition as a plain JSON object of its public properties, the way scripts
    /// see it: a scriptable property as its static value, a translation as its translated text, a
    /// value property as its value. Properties holding a script or raw JSON are left out. Reading
    /// is not supported.
    /// </summary>
    public class ScriptableDorvaLinModelInterfaceConverter : JsonConverter
    {
        /// <summary>
        /// While this is false, Json.NET does not use the converter when reading, so ReadJson is
        /// reached only by a direct call.
        /// </summary>
        public override bool CanRead => false;

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException("Widget definitions are read by the widget loader, not from JSON.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            // GetRuntimeProperties also returns inherited and non-public properties, hence the
            // filter. Grouping by name keeps one entry where a derived class hides a base
            // property, so no key is written twice.
            var properties = value.GetType().GetRuntimeProperties()
                .Where(property => property.CanRead && property.GetMethod.IsPublic && !property.GetMethod.IsStatic
                                   && property.GetIndexParameters().Length == 0)
                .GroupBy(property => property.Name)
                .Select(group => group.First());
            foreach (var property in properties)
            {
                // Values that cannot be given to a script leave no key at all, rather than a null.
                if (!TryGetScriptValue(property.GetValue(value), out var scriptValue))
                {
                    continue;
                }

                writer.WritePropertyName(property.Name);
                serializer.Serialize(writer, scriptValue);
            }
            writer.WriteEndObject();
        }

        private static bool TryGetScriptValue(object propertyValue, out object scriptValue)
        {
            scriptValue = propertyValue;
            // Null is checked first, so a null property is written as null; JToken and
            // ScriptProperty values are dropped.
            switch (propertyValue)
            {
                case null:
                    return true;
                case JToken _:
                case ScriptProperty _:
                    return false;
                case TranslationProperty translationProperty:
                    scriptValue = translationProperty.TranslationValue;
                    return true;
            }

            var type = propertyValue.GetType();
            if (IsGenericSubclassOf(type, typeof(ScriptableProperty<>)))
            {
                // The type argument is unknown here, so ContainsScript and StaticValue are read by
                // reflection on the closed type; nameof only supplies the names.
                if ((bool) type.GetRuntimeProperty(nameof(ScriptableProperty<object>.ContainsScript)).GetValue(propertyValue))
                {
                    return false;
                }

                // The static value is unwrapped again. For ScriptableProperty<ColorProperty> it is
                // a ColorProperty, which the following calls reduce to its Color.
                return TryGetScriptValue(type.GetRuntimeProperty(nameof(ScriptableProperty<object>.StaticValue)).GetValue(propertyValue), out scriptValue);
            }

            if (IsGenericSubclassOf(type, typeof(AbstractValueProperty<>)))
            {
                return TryGetScriptValue(type.GetRuntimeProperty(nameof(AbstractValueProperty<object>.Value)).GetValue(propertyValue), out scriptValue);
            }

            // Other properties (conditions, actions, context item references) carry no value a
            // script could use.
            return !(propertyValue is AbstractProperty);
        }

        private static bool IsGenericSubclassOf(Type type, Type genericTypeDefinition)
        {
            // Walks from the type up through its base classes; interfaces are not checked.
            // ColorProperty matches AbstractValueProperty<> at its base
            // AbstractValueProperty<Color>.
            for (var current = type; current != null; current = current.GetTypeInfo().BaseType)
            {
                // GetGenericTypeDefinition throws on a non-generic type, hence the IsGenericType
                // test before it.
                if (current.GetTypeInfo().IsGenericType && current.GetGenericTypeDefinition() == genericTypeDefinition)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
