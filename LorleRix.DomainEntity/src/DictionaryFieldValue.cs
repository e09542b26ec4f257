/*
 * A read-only, string-keyed map of field values, built once from key-value pairs and exposed only
 * through IReadOnlyDictionary members that forward to an inner dictionary.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public class DictionaryFieldValue : IReadOnlyDictionary<string, object>
    {
        private readonly Dictionary<string, object> _values;

        public DictionaryFieldValue(IEnumerable<KeyValuePair<string, object>> values)
        {
            _values = new Dictionary<string, object>();
            foreach (var value in values)
            {
                // Indexer assignment lets a later pair with a repeated key overwrite an earlier
                // one instead of throwing. Keys are compared ordinally, so the comparison is
                // case-sensitive.
                _values[value.Key] = value.Value;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => _values.Count;

        /// <summary>
        /// A missing key throws KeyNotFoundException, so use TryGetValue to probe.
        /// </summary>
        public object this[string key] => _values[key];

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return _values.TryGetValue(key, out value);
        }

        public IEnumerable<string> Keys => _values.Keys;

        public IEnumerable<object> Values => _values.Values;
    }
}
