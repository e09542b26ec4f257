/*
 * Parses a vCard property name such as "TEL;TYPE=CELL" into its key and a parameter dictionary,
 * and keeps the untouched text for VCardFieldAssociations. ValueOf matches the whole text with the
 * key pattern and takes each capture that starts with a semicolon. It splits each capture into a
 * name and an optional value, and keeps only the first parameter of each name before building the
 * dictionary.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using VelreRa.Extensions;

    public sealed class VCardKey
    {
        /// <summary>
        /// The lazy key ends at the first semicolon that leaves a matchable remainder, and each
        /// parameter capture runs to the next semicolon. An empty string fails the match and
        /// throws. "TEL;" keeps the semicolon in its key, because ";" alone cannot form a
        /// parameter.
        /// </summary>
        private static readonly Regex s_KeyRegex = new Regex("^(?'key'.+?)(?'parameters';.+?)*$");
        /// <summary>
        /// The name runs to the first "=" and the value is the rest; without "=" the value is
        /// empty, so ";PREF" gives ("PREF", "").
        /// </summary>
        private static readonly Regex s_ParameterRegex = new Regex("^;(?'parameter'.+?)(=(?'value'.*?))?$");

        public string Key { get; }
        public IDictionary<string, string> Parameters { get; }
        public string OriginalFieldName { get; }

        private VCardKey(string originalFieldName, string key, IDictionary<string, string> parameters)
        {
            Key = key;
            Parameters = parameters;
            OriginalFieldName = originalFieldName;
        }

        /// <summary>
        /// Parameters are ignored, so keys for "TEL;HOME" and "TEL;CELL" both return true for
        /// "tel".
        /// </summary>
        public bool IsKey(string key)
        {
            return Key.Equals(key, StringComparison.OrdinalIgnoreCase);
        }

        public static VCardKey ValueOf(string vcardFieldName)
        {
            var keyMatch = s_KeyRegex.Match(vcardFieldName);
            if (!keyMatch.Success)
            {
                throw MalformedVCardException.MissingFieldName;
            }

            var key = keyMatch.Groups["key"].Value;
            // Distinct with the key-only comparer keeps the first value for each exact-case name,
            // which stops ToDictionary from throwing on repeated names. Names that differ only in
            // case stay as separate entries.
            var parameters = keyMatch.Groups["parameters"].Captures.ToEnumerable()
                .Select(ParseParameter)
                .Distinct(VCardKeyValuePairComparer.Default)
                .ToDictionary(pair => pair.Key, pair => pair.Value)
                ;
            return new VCardKey(vcardFieldName, key, parameters);
        }

        private static KeyValuePair<string, string> ParseParameter(Capture match)
        {
            var parameterMatch = s_ParameterRegex.Match(match.Value);
            var parameter = parameterMatch.Groups["parameter"].Value;
            var value = parameterMatch.Groups["value"].Value;
            return new KeyValuePair<string, string>(parameter, value);
        }

        private bool Equals(VCardKey other)
        {
            return string.Equals(Key, other.Key, StringComparison.OrdinalIgnoreCase) && Equals(Parameters, other.Parameters);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is VCardKey other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Key != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Key) : 0) * 397) ^
                       (Parameters != null ? Parameters.GetHashCode() : 0);
            }
        }
    }
}
