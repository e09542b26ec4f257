/*
 * Collects named setting values and converts each text value to T with the invariant culture as it
 * is added. Keys ignore case, so a repeated key overwrites the earlier value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DorvaLin.Core.Base.Setting.Server.Core;

namespace DorvaLin.Core.Base.Setting.Server.Property
{
    [SettingIgnore]
    public class SettingDictionary<T> : IComplexMultipleSettingType
    {
        private readonly Dictionary<string, T> _settings = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        public void AddValue(string key, string value)
        {
            // For T = int, "42" is stored as 42, while "abc" makes Convert.ChangeType throw a
            // FormatException and nothing is stored.
            _settings[key] = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public bool TryGetValue(string key, out T value)
        {
            return _settings.TryGetValue(key, out value);
        }
    }
}
