using System;
using System.Collections.Generic;

namespace VelreRa.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Like ToDictionary, but an item whose key is already taken is skipped instead of
        /// throwing: the first item for each key stays.
        /// </summary>
        public static Dictionary<TKey, TItem> ToDictionarySafe<TItem, TKey>(this IEnumerable<TItem> items, Func<TItem, TKey> keySelector)
        {
            return items.ToDictionarySafe(null, keySelector);
        }

        public static Dictionary<TKey, TItem> ToDictionarySafe<TItem, TKey>(this IEnumerable<TItem> items, IEqualityComparer<TKey> keyComparer, Func<TItem, TKey> keySelector)
        {
            var dictionary = new Dictionary<TKey, TItem>(keyComparer);
            foreach (var item in items)
            {
                var key = keySelector(item);
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, item);
                }
            }

            return dictionary;
        }
    }
}
