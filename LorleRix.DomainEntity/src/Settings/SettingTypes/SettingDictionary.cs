/*
 * Collects keyed setting values given as text and converts each one to T.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LorleRix.DomainEntity.Settings.SettingTypes
{
    public class SettingDictionary<T> : IComplexMultipleSettingType
    {
        private readonly Dictionary<string, T> _settings = new Dictionary<string, T>();

        public void AddValue(string key, string value)
        {
            // Converts with the invariant culture, so results do not depend on machine culture. A
            // repeated key overwrites the earlier value, and text that cannot convert to T throws.
            _settings[key] = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public bool TryGetValue(string key, out T value)
        {
            return _settings.TryGetValue(key, out value);
        }
    }
}
