/*
 * Turns a JSON object into named state items and lets callers read each value only as the type its
 * JSON token holds. The constructor maps every property whose value is an array to a collection
 * item and every other property to a value item. Both item kinds delegate to the static
 * TryGetValue check.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// The state a web widget starts with: <code>{ "name": value, "list": [value, ...] }</code>.
    /// An array gives a collection item, anything else a value item. A value is a string, number
    /// or bool, or <code>{ "field": "contextItem.FIELD" }</code>.
    /// </summary>
    public class WebAppStateProperty : AbstractProperty
    {
        public WebAppStateItemProperty[] Items { get; }

        public WebAppStateProperty(JObject stateJson) : base(stateJson)
        {
            Items = stateJson.Properties()
                .Select(property => property.Value is JArray values
                    ? (WebAppStateItemProperty) new WebAppStateCollectionItemProperty(property.Name, values)
                    : new WebAppStateValueItemProperty(property.Name, property.Value))
                .ToArray();
        }
    }

    public class WebAppStateValueItemProperty : WebAppStateItemProperty<JToken>, IWebAppStateValueProperty
    {
        public WebAppStateValueItemProperty(string name, JToken value) : base(name, value)
        {
        }

        public bool TryGetValue<TValue>(out TValue value)
        {
            return WebAppStateValueProperty.TryGetValue(Value, out value);
        }
    }

    public class WebAppStateCollectionItemProperty : WebAppStateItemProperty
    {
        public IWebAppStateValueProperty[] Values { get; }

        public WebAppStateCollectionItemProperty(string name, JArray values) : base(name)
        {
            // Each array element becomes its own value. So an element that is itself an object can
            // only be read as a FieldProperty with a "field" key.
            Values = values.Select(value => (IWebAppStateValueProperty) new WebAppStateValueProperty(value)).ToArray();
        }
    }

    /// <summary>
    /// A single state value; TryGetValue succeeds only for the type the JSON value has.
    /// </summary>
    public class WebAppStateValueProperty : IWebAppStateValueProperty
    {
        private readonly JToken _value;

        public WebAppStateValueProperty(JToken value)
        {
            _value = value;
        }

        public bool TryGetValue<TValue>(out TValue value)
        {
            return TryGetValue(_value, out value);
        }

        internal static bool TryGetValue<TValue>(JToken token, out TValue value)
        {
            object result = null;
            // FieldProperty matches by shape rather than by token type: any object with a "field"
            // string works, so { "field": "a.B" } gives a FieldProperty for "a.B".
            if (typeof(TValue) == typeof(FieldProperty))
            {
                var field = (token as JObject)?.Value<string>("field");
                result = field != null ? new FieldProperty(field) : null;
            }
            else if (typeof(TValue) == typeof(string) && token?.Type == JTokenType.String)
            {
                result = token.Value<string>();
            }
            else if (typeof(TValue) == typeof(int) && token?.Type == JTokenType.Integer)
            {
                result = token.Value<int>();
            }
            else if (typeof(TValue) == typeof(decimal) && token?.Type == JTokenType.Float)
            {
                result = token.Value<decimal>();
            }
            else if (typeof(TValue) == typeof(bool) && token?.Type == JTokenType.Boolean)
            {
                result = token.Value<bool>();
            }

            // On any mismatch, including a null token, the out value is the default (0 for int)
            // and the method returns false.
            value = result is TValue typedValue ? typedValue : default(TValue);
            return result != null;
        }
    }
}
