/*
 * Treats two key/value pairs as equal when their keys match by ordinal, case-sensitive comparison,
 * whatever their values. VCardKey.ValueOf uses it to drop repeated parameter names, and a null key
 * hashes to zero.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    using System;
    using System.Collections.Generic;

    public sealed class VCardKeyValuePairComparer : IEqualityComparer<KeyValuePair<string, string>>
    {
        public static readonly VCardKeyValuePairComparer Default = new VCardKeyValuePairComparer();

        private VCardKeyValuePairComparer()
        {
        }

        public bool Equals(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
        {
            return string.Equals(x.Key, y.Key);
        }

        public int GetHashCode(KeyValuePair<string, string> pair)
        {
            return pair.Key?.GetHashCode() ?? 0;
        }
    }
}
