/*
 * Parses one setting string into a set of distinct values. SetValue splits on a single separator
 * character, drops empty pieces, optionally trims each piece and replaces the previous contents.
 * ContainsValue and enumeration then read that set. Equality follows the comparer given at
 * construction, so passing a case-insensitive comparer makes lookups ignore case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Setting.Server.Core;

namespace DorvaLin.Core.Base.Setting.Server.Property
{
    [SettingIgnore]
    public class SettingSeparatedValueSet : IComplexSingleSettingType, IEnumerable<string>
    {
        private readonly char _separator;
        private readonly char[] _trimChars;
        private readonly HashSet<string> _values;

        public SettingSeparatedValueSet(char separator, char[] trimChars = null, IEqualityComparer<string> valueComparer = null)
        {
            _separator = separator;
            _trimChars = trimChars;
            _values = new HashSet<string>(valueComparer ?? EqualityComparer<string>.Default);
        }

        public void SetValue(string propertyValue)
        {
            // Clearing first makes every call replace earlier values rather than merge with them.
            _values.Clear();
            // Null becomes an empty set. Empty pieces are removed before trimming, so with
            // separator ',' and trim ' ', "a, ,b" yields "a", "" and "b".
            var enumerable = (propertyValue ?? string.Empty).Split(new char[] { _separator }, StringSplitOptions.RemoveEmptyEntries).AsEnumerable();
            if (_trimChars != null && _trimChars.Any())
            {
                enumerable = enumerable.Select(value => value.Trim(_trimChars));
            }

            // Duplicates collapse here under the set's comparer, e.g. "x,x" stores one "x".
            _values.AddRange(enumerable);
        }

        public bool ContainsValue(string value)
        {
            return _values.Contains(value);
        }

        public IEnumerator<string> GetEnumerator()
        {
            // Follows HashSet order, which is unspecified and need not match the order in the
            // input string.
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
