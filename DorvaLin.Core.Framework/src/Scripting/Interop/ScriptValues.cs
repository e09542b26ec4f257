using System;
using System.Collections;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Values that pass between scripts and native code and have no plain .NET counterpart.
    /// </summary>
    public static class ScriptValues
    {
        /// <summary>
        /// Stands for the script value undefined.
        /// </summary>
        public static object Undefined { get; } = new object();

        public static T CreateDefaultValue<T>()
        {
            return default(T);
        }

        /// <summary>
        /// A script date; an invalid date (such as new Date("x")) has no value.
        /// </summary>
        public sealed class DateValue
        {
            public static DateValue Invalid { get; } = new DateValue();

            private DateValue()
            {
            }

            public DateValue(DateTime value)
            {
                Value = value;
                Valid = true;
            }

            public DateTime Value { get; }

            public bool Valid { get; }
        }

        /// <summary>
        /// A script big number, kept exact as a decimal.
        /// </summary>
        public sealed class BigNumberValue
        {
            public BigNumberValue(decimal value)
            {
                Value = value;
            }

            public decimal Value { get; }
        }

        /// <summary>
        /// A plain script object: its own properties by name.
        /// </summary>
        public sealed class DictionaryValue : IEnumerable<KeyValuePair<string, object>>
        {
            private readonly IDictionary<string, object> _values;

            public DictionaryValue(IDictionary<string, object> values)
            {
                _values = values ?? new Dictionary<string, object>();
            }

            /// <summary>
            /// A name the object does not have gives null.
            /// </summary>
            public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

            /// <summary>
            /// True only when the object has the property and its value is a T.
            /// </summary>
            public bool TryGetValue<T>(string key, out T value)
            {
                if (_values.TryGetValue(key, out var rawValue) && rawValue is T typedValue)
                {
                    value = typedValue;
                    return true;
                }

                value = default(T);
                return false;
            }

            public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
            {
                return _values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
