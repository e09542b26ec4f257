/*
 * Builds a widget definition tree from JSON by reflection. Load asks the factory for a definition
 * object by its full name, fills each attributed writable property through ConvertValue, then
 * fills children through LoadChildren. ConvertValue tries a fixed order of strategies: nested
 * widgets (which call Load again), JToken pass-through, collections, a static creation method,
 * ScriptableProperty, AbstractProperty constructors, and finally plain conversion. A failure on
 * one property is logged and that property keeps its default, while the rest of the widget still
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VelreRa.Logging;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Builds widget definitions from their JSON:
    /// <code>{ "definitionFullName": "smartdesign.base.List", "name": "...", "caption": "...", "children": [ ... ] }</code>
    /// The full name picks the definition class through the widget definition factory; every
    /// property marked with WidgetDefinitionPropertyAttribute is filled from the key named in its
    /// DefinitionName. "child" and "children" fill the child owners. Keys are matched ignoring case.
    /// A widget with an unknown full name, or a value that cannot be converted, is logged and left
    /// out; the rest of the definition still loads.
    /// </summary>
    internal sealed class WidgetLoader : IWidgetLoader
    {
        private static readonly ILogger Logger = LogManager.Get<WidgetLoader>();

        internal const string FullNameKey = "definitionFullName";

        private readonly IWidgetDefinitionFactory _widgetDefinitionFactory;

        public WidgetLoader(IWidgetDefinitionFactory widgetDefinitionFactory)
        {
            _widgetDefinitionFactory = widgetDefinitionFactory;
        }

        /// <summary>
        /// The in-app id is carried into nested loads and into WidgetPropertyExtendedParameters, so
        /// every widget in one tree sees the same id. A token that is not a JSON object, for
        /// example an array or a string, gives null without a log message.
        /// </summary>
        public IBaseWidgetDefinition Load(string inAppId, JToken jToken)
        {
            if (!(jToken is JObject widgetJson))
            {
                return null;
            }

            var fullName = GetValue(widgetJson, FullNameKey)?.Value<string>();
            // The full name may be null when the key is missing. What the factory returns for that
            // is up to the factory, but a null result is logged and dropped below.
            var definition = _widgetDefinitionFactory.CreateWidgetDefinition(fullName);
            if (definition == null)
            {
                Logger.Warn($"Unknown widget definition: {fullName}");
                return null;
            }

            var extendedParameters = new WidgetPropertyExtendedParameters(inAppId, widgetJson);
            foreach (var property in GetDefinitionProperties(definition.GetType()))
            {
                var attribute = property.GetCustomAttribute<WidgetDefinitionPropertyAttribute>(true);
                // When the attribute gives no DefinitionName, the property's own name is used as
                // the key. The lookup ignores case, so a property named Caption also matches
                // "caption".
                var valueToken = GetValue(widgetJson, attribute.DefinitionName ?? property.Name);
                // A missing key, or an explicit JSON null, leaves the property at whatever value
                // the definition's constructor gave it.
                if (valueToken == null || valueToken.Type == JTokenType.Null)
                {
                    continue;
                }

                try
                {
                    var value = ConvertValue(property.PropertyType, valueToken, extendedParameters);
                    // A null conversion result, such as a nested widget of the wrong kind, also
                    // leaves the existing value untouched instead of clearing it.
                    if (value != null)
                    {
                        property.SetValue(definition, value);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Warn($"Could not read '{attribute.DefinitionName}' of widget {fullName}: {exception.Message}");
                }
            }

            // Children are loaded after the attributed properties so that a child already set
            // through an attributed property is not overwritten; each branch below only runs while
            // Child or Children is still null.
            LoadChildren(inAppId, widgetJson, definition);

            return definition;
        }

        private void LoadChildren(string inAppId, JObject widgetJson, IBaseWidgetDefinition definition)
        {
            if (definition is ISingleChildOwnerWidgetDefinition singleChildOwner && singleChildOwner.Child == null)
            {
                var childJson = GetValue(widgetJson, "child");
                if (childJson != null)
                {
                    // When the child does not load, Child becomes null again, which is the same as
                    // having no child.
                    singleChildOwner.Child = Load(inAppId, childJson);
                }
            }

            if (definition is IMultipleChildOwnerWidgetDefinition multipleChildOwner && multipleChildOwner.Children == null)
            {
                if (GetValue(widgetJson, "children") is JArray childrenJson)
                {
                    // Children that fail to load are dropped, so the list can be shorter than the
                    // JSON array.
                    multipleChildOwner.Children = childrenJson
                        .Select(childJson => Load(inAppId, childJson))
                        .Where(child => child != null)
                        .ToList();
                }
                else
                {
                    // A missing or non-array "children" value still gives an empty list, so a
                    // multiple-child owner never leaves this method with null Children.
                    multipleChildOwner.Children = new List<IBaseWidgetDefinition>();
                }
            }
        }

        /// <summary>
        /// The writable properties carrying the attribute, the most derived declaration of each
        /// name only.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetDefinitionProperties(Type definitionType)
        {
            // CanWrite guarantees a setter exists, so SetMethod is not null here. Properties with
            // a private or internal setter are never filled.
            return definitionType.GetRuntimeProperties()
                .Where(property => property.CanWrite && property.SetMethod.IsPublic)
                .GroupBy(property => property.Name)
                .Select(group => group.First())
                .Where(property => property.GetCustomAttribute<WidgetDefinitionPropertyAttribute>(true) != null);
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins. For example, a list of widget
        /// definitions is caught by the collection branch, which then calls back into this method
        /// for each element, and each element lands in the first branch.
        /// </summary>
        private object ConvertValue(Type targetType, JToken valueToken, WidgetPropertyExtendedParameters extendedParameters)
        {
            var targetTypeInfo = targetType.GetTypeInfo();

            if (typeof(IBaseWidgetDefinition).GetTypeInfo().IsAssignableFrom(targetTypeInfo))
            {
                var widget = Load(extendedParameters.InAppId, valueToken);
                // A nested widget whose concrete type does not fit the property type is discarded,
                // and the property keeps its default.
                return targetTypeInfo.IsInstanceOfType(widget) ? widget : null;
            }

            if (targetType == typeof(WidgetProperty))
            {
                var widget = Load(extendedParameters.InAppId, valueToken);
                return widget != null ? new WidgetProperty(widget) : null;
            }

            if (typeof(JToken).GetTypeInfo().IsAssignableFrom(targetTypeInfo))
            {
                // The token is returned as is only when it is already the requested JToken kind. A
                // JObject property given a JArray gets null.
                return targetTypeInfo.IsInstanceOfType(valueToken) ? valueToken : null;
            }

            var elementType = GetCollectionElementType(targetType);
            if (elementType != null)
            {
                return ConvertCollection(targetType, elementType, valueToken, extendedParameters);
            }

            // For a JValue the raw CLR value is used, such as a string or a long. For an object or
            // an array the token itself is used, so later steps may receive a JObject as the raw
            // value.
            var rawValue = valueToken is JValue jValue ? jValue.Value : valueToken;

            // The attribute is looked up on the target type itself without inheritance, so a
            // subclass must carry its own attribute to use this route.
            var createAttribute = targetTypeInfo.GetCustomAttribute<CreateWidgetPropertyUsingMethodAttribute>(false);
            if (createAttribute != null)
            {
                return CreateUsingMethod(targetType, createAttribute, rawValue, extendedParameters);
            }

            if (targetTypeInfo.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(ScriptableProperty<>))
            {
                return CreateScriptableProperty(targetType, valueToken, rawValue);
            }

            if (typeof(AbstractProperty).GetTypeInfo().IsAssignableFrom(targetTypeInfo))
            {
                return CreateProperty(targetType, valueToken, rawValue);
            }

            return ConvertPlainValue(targetType, valueToken, rawValue);
        }

        private object ConvertCollection(Type targetType, Type elementType, JToken valueToken, WidgetPropertyExtendedParameters extendedParameters)
        {
            // A single non-array value is wrapped as a one-element collection: "a" for a string[]
            // property gives ["a"].
            IEnumerable<JToken> elementTokens = valueToken is JArray array ? (IEnumerable<JToken>) array : new[] { valueToken };
            var elements = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (var elementToken in elementTokens)
            {
                var element = ConvertValue(elementType, elementToken, extendedParameters);
                if (element != null)
                {
                    // Elements that convert to null are skipped, so the collection can be shorter
                    // than the JSON array.
                    elements.Add(element);
                }
            }

            // Arrays need an exact Array instance. Every other supported interface, as well as
            // List<T> itself, is satisfied by the List<T> built above.
            if (targetType.IsArray)
            {
                var elementArray = Array.CreateInstance(elementType, elements.Count);
                elements.CopyTo(elementArray, 0);
                return elementArray;
            }

            return elements;
        }

        /// <summary>
        /// Arrays and the generic list and enumerable interfaces are collections; strings are not.
        /// </summary>
        private static Type GetCollectionElementType(Type type)
        {
            if (type == typeof(string))
            {
                return null;
            }

            if (type.IsArray)
            {
                return type.GetElementType();
            }

            var typeInfo = type.GetTypeInfo();
            if (!typeInfo.IsGenericType)
            {
                return null;
            }

            var genericTypeDefinition = type.GetGenericTypeDefinition();
            // Only these generic definitions are recognised. Other collection types, such as sets
            // or dictionaries, fall through to plain conversion.
            if (genericTypeDefinition == typeof(IList<>) || genericTypeDefinition == typeof(List<>)
                || genericTypeDefinition == typeof(IEnumerable<>) || genericTypeDefinition == typeof(ICollection<>)
                || genericTypeDefinition == typeof(IReadOnlyList<>) || genericTypeDefinition == typeof(IReadOnlyCollection<>))
            {
                return typeInfo.GenericTypeArguments[0];
            }

            return null;
        }

        private static object CreateUsingMethod(Type targetType, CreateWidgetPropertyUsingMethodAttribute attribute, object rawValue, WidgetPropertyExtendedParameters extendedParameters)
        {
            // Only methods declared on the target type itself are searched, not inherited ones.
            var method = targetType.GetTypeInfo().GetDeclaredMethod(attribute.MethodName);
            if (method == null || !method.IsStatic)
            {
                // This exception is caught by the per-property handler in Load, which logs it and
                // skips the property.
                throw new MissingMethodException(targetType.Name, attribute.MethodName);
            }

            // The method is static, so it is invoked with a null target. With
            // SpecifyExtendedParameters set, it also receives the in-app id and the whole widget
            // JSON.
            return attribute.SpecifyExtendedParameters
                ? method.Invoke(null, new[] { rawValue, extendedParameters })
                : method.Invoke(null, new[] { rawValue });
        }

        /// <summary>
        /// A JSON object with "type": "script" gives a scripted property; anything else a static
        /// value.
        /// </summary>
        private static object CreateScriptableProperty(Type targetType, JToken valueToken, object rawValue)
        {
            // The "type" value is compared ignoring case, so "Script" also counts. A JSON object
            // without that type goes to the object constructor as the JObject itself, because that
            // is its raw value.
            if (valueToken is JObject scriptJson && string.Equals(scriptJson.Value<string>("type"), "script", StringComparison.OrdinalIgnoreCase))
            {
                // Single throws unless exactly one constructor takes a JObject. The exception is
                // caught and logged by Load.
                return targetType.GetTypeInfo().DeclaredConstructors
                    .Single(constructor => IsSingleParameterConstructor(constructor, typeof(JObject)))
                    .Invoke(new object[] { scriptJson });
            }

            return targetType.GetTypeInfo().DeclaredConstructors
                .Single(constructor => IsSingleParameterConstructor(constructor, typeof(object)))
                .Invoke(new[] { rawValue });
        }

        /// <summary>
        /// Uses the public constructor taking one argument that fits the value: the JSON token
        /// itself, else its plain value, a constructor taking object coming last.
        /// </summary>
        private static object CreateProperty(Type targetType, JToken valueToken, object rawValue)
        {
            // Sorting on a boolean puts false before true, so constructors taking object come last
            // and a more specific parameter type is preferred.
            var constructors = targetType.GetTypeInfo().DeclaredConstructors
                .Where(constructor => constructor.IsPublic && !constructor.IsStatic && constructor.GetParameters().Length == 1)
                .OrderBy(constructor => constructor.GetParameters()[0].ParameterType == typeof(object))
                .ToList();
            // The raw value is tried before the token. Because an object constructor accepts
            // anything, a type with constructors (string), (JToken) and (object) given the number
            // 5 uses the object constructor with the long 5, and the JToken constructor is never
            // reached.
            foreach (var argument in new[] { rawValue, valueToken })
            {
                var constructor = constructors.FirstOrDefault(candidate =>
                    candidate.GetParameters()[0].ParameterType.GetTypeInfo().IsInstanceOfType(argument));
                if (constructor != null)
                {
                    return constructor.Invoke(new[] { argument });
                }
            }

            throw new MissingMethodException($"{targetType.Name} has no constructor for a {valueToken.Type} value");
        }

        private static object ConvertPlainValue(Type targetType, JToken valueToken, object rawValue)
        {
            // Nullable targets are converted to their underlying type. The result is boxed, which
            // a Nullable property setter also accepts.
            var nonNullableType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (nonNullableType.GetTypeInfo().IsEnum)
            {
                if (!(rawValue is string enumName))
                {
                    // Numeric JSON values, which arrive as long, map straight onto the enum's
                    // underlying value, even when no member has that value.
                    return Enum.ToObject(nonNullableType, rawValue);
                }

                // "ICON_AND_CAPTION" also matches a member named IconAndCaption.
                return Enum.TryParse(nonNullableType, enumName, true, out var enumValue)
                    ? enumValue
                    : Enum.Parse(nonNullableType, enumName.Replace("_", string.Empty), true);
            }

            // JSON integers arrive as long, so an int property given 3 receives
            // Convert.ChangeType(3L, int), which is 3. The invariant culture keeps "1.5" parsing
            // as one and a half in every locale, and values out of range throw, which Load logs.
            if (rawValue is IConvertible && typeof(IConvertible).GetTypeInfo().IsAssignableFrom(nonNullableType.GetTypeInfo()))
            {
                return Convert.ChangeType(rawValue, nonNullableType, CultureInfo.InvariantCulture);
            }

            // Types that are not IConvertible, or JSON objects and arrays, go through Json.NET
            // deserialization into the declared type.
            return valueToken.ToObject(targetType);
        }

        private static bool IsSingleParameterConstructor(ConstructorInfo constructor, Type parameterType)
        {
            var parameters = constructor.GetParameters();
            // The parameter type has to match exactly. A constructor taking a subclass or an
            // interface is not counted.
            return !constructor.IsStatic && parameters.Length == 1 && parameters[0].ParameterType == parameterType;
        }

        private static JToken GetValue(JObject jObject, string key)
        {
            // Every key lookup in this class goes through here, so all widget JSON keys are
            // matched ignoring case.
            return jObject.GetValue(key, StringComparison.OrdinalIgnoreCase);
        }
    }
}
