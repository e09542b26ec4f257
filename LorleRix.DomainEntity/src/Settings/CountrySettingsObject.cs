/*
 * Exposes a string-to-string country map as a read-only dictionary that carries an ETag and uses
 * CountrySettingsConverter for JSON. The constructor keeps the dictionary reference it receives
 * and does not copy it, so later changes to that dictionary made by the caller show through. A
 * null argument becomes an empty map, so every member works even without data.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Settings
{
    [JsonConverter(typeof(CountrySettingsConverter))]
    public class CountrySettingsObject : IReadOnlyDictionary<string, string>, IETagObject
    {
        public const string MetaDataType = "CountrySettings";

        private readonly Dictionary<string, string> _countryDictionary;

        public int Count => _countryDictionary.Count;

        public IEnumerable<string> Keys => _countryDictionary.Keys;

        public IEnumerable<string> Values => _countryDictionary.Values;

        /// <summary>
        /// Like Dictionary, a missing key throws KeyNotFoundException; use TryGetValue or
        /// ContainsKey when the key may be absent.
        /// </summary>
        public string this[string key] => _countryDictionary[key];

        public string ETag { get; set; }

        public CountrySettingsObject([CanBeNull] Dictionary<string, string> countryDictionary) =>
            _countryDictionary = countryDictionary ?? new Dictionary<string, string>();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _countryDictionary.GetEnumerator();

        public bool ContainsKey(string key) => _countryDictionary.ContainsKey(key);

        public bool TryGetValue(string key, out string value) => _countryDictionary.TryGetValue(key, out value);
    }
}
