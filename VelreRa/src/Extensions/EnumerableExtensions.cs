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

        /// <summary>
        /// Null for an empty sequence, the item itself for a single one, otherwise what the combiner
        /// makes of all of them.
        /// </summary>
        public static TItem Combine<TItem>(this IEnumerable<TItem> items, Func<IEnumerable<TItem>, TItem> combiner) where TItem : class
        {
            var list = new List<TItem>(items);
            if (list.Count == 0)
            {
                return null;
            }

            return list.Count == 1 ? list[0] : combiner(list);
        }

        /// <summary>
        /// True when the sequence holds exactly one item, which is handed out; otherwise false and
        /// the default value.
        /// </summary>
        public static bool TryGetSingle<TItem>(this IEnumerable<TItem> items, out TItem single)
        {
            single = default(TItem);
            using (var enumerator = items.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    return false;
                }

                var first = enumerator.Current;
                if (enumerator.MoveNext())
                {
                    return false;
                }

                single = first;
                return true;
            }
        }
    }
}
