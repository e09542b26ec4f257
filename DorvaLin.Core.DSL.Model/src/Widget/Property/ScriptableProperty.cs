using System;
using System.Globalization;
using System.Reflection;
using VelreRa.Extensions;
using VelreRa.Util;
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    /// <summary>
    /// Describes a widget property that may have a static value or the value may be derived from a script.
    /// </summary>
    /// <typeparam name="T">The type of the property's value. This type must have a constructor that accepts a single JToken (JValue) argument.</typeparam>
    public class ScriptableProperty<T> : AbstractProperty
    {
        private readonly T _staticValue;

        /// <summary>
        /// An instance of <see cref="ScriptProperty"/> if this property was defined with a script expression.
        /// </summary>
        public ScriptProperty Script { get; }

        /// <summary>
        /// The static value for this property. This value is set only when the property is not scriptable.
        /// </summary>
        public T StaticValue => _staticValue;

        /// <summary>
        /// Indicates whether this property is defined by script.
        /// </summary>
        public bool ContainsScript => Script != null;

        public ScriptableProperty(ScriptProperty scriptProperty) : base(scriptProperty)
        {
            Script = scriptProperty;
        }

        public ScriptableProperty(T value) : base(value)
        {
            _staticValue = value;
        }

        /// <summary>
        /// An AbstractProperty T is built from the raw value through a matching constructor, which
        /// throws at run time if none exists. Otherwise the cases below apply in order.
        /// </summary>
        public ScriptableProperty(object value) : base(value)
        {
            if (typeof(AbstractProperty).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
            {
                _staticValue = (T) Activator.CreateInstance(typeof(T), value);
            }
            else
            {
                switch (value)
                {
                    case JToken tokenValue:
                        _staticValue = GetTokenValue(tokenValue);
                        break;
                    // Tokens are caught by the case above, so this only takes a value already of
                    // type T.
                    case T typedValue:
                        _staticValue = typedValue;
                        break;
                    default:
                        // Enum names also apply to nullable enums, through the underlying type.
                        if (value is string stringValue && typeof(T).GetNonNullableType().GetTypeInfo().IsEnum)
                        {
                            _staticValue = (T) stringValue.ToEnumValue(typeof(T).GetNonNullableType());
                        }
                        else
                        {
                            if (value != null)
                            {
                                try
                                {
                                    // Conversion uses invariant culture, so "1.5" gives 1.5 for
                                    // decimal on any device. Any failure gives default(T).
                                    _staticValue = (T)Convert.ChangeType(value, typeof(T).GetNonNullableType(),CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    _staticValue = default(T);
                                }
                            }
                            else
                            {
                                _staticValue = default(T);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Script-defined: StaticValue stays default and ContainsScript is true.
        /// </summary>
        public ScriptableProperty(JObject scriptJsonObject) : base(scriptJsonObject)
        {
            Script = new ScriptProperty(scriptJsonObject);
        }

        private T GetTokenValue(JToken token)
        {
            if (IsMatchingTokenType(token.Type))
            {
                return token.Value<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Only four pairs match: string/String, int/Integer, bool/Boolean and decimal/Float. Any
        /// other pair, such as an Integer token for decimal, gives default(T).
        /// </summary>
        private bool IsMatchingTokenType(JTokenType type)
        {
            if (typeof(T) == typeof(string) && type == JTokenType.String)
            {
                return true;
            }
            if (typeof(T) == typeof(int) && type == JTokenType.Integer)
            {
                return true;
            }
            if (typeof(T) == typeof(bool) && type == JTokenType.Boolean)
            {
                return true;
            }
            if (typeof(T) == typeof(decimal) && type == JTokenType.Float)
            {
                return true;
            }

            return false;
        }
    }
}
