/*
 * Parses one separated string into a set of distinct values that can be queried and enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;

namespace LorleRix.DomainEntity.Settings.SettingTypes
{
	public class SettingSeparatedValueSet : IComplexSingleSettingType, IEnumerable<string>
    {
        private readonly char _separator;
        private readonly char[] _trimChars;
        private readonly HashSet<string> _values;

        /// <summary>
        /// Without a comparer, matching is case-sensitive. Without trim characters, values stay
        /// exactly as split.
        /// </summary>
        public SettingSeparatedValueSet(char separator, char[] trimChars = null, IEqualityComparer<string> valueComparer = null)
        {
            _separator = separator;
            _trimChars = trimChars;
            _values    = new HashSet<string>(valueComparer ?? EqualityComparer<string>.Default);
        }

        public void SetValue(string propertyValue)
        {
            // Each call replaces the previous values; null input leaves the set empty.
            _values.Clear();

            // Empty pieces are dropped before trimming. With separator , and trim ', the text
            // 'A',,'' gives A and an empty string.
            var values = (propertyValue ?? string.Empty).Split(new[] { _separator }, StringSplitOptions.RemoveEmptyEntries).AsEnumerable();
            if (_trimChars != null && _trimChars.Any())
                values = values.Select(value => value.Trim(_trimChars));

            // Duplicates collapse under the chosen comparer.
            _values.AddRange(values);
        }

        public bool ContainsValue(string value)
        {
            return _values.Contains(value);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
