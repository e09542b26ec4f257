using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Extensions
{
    public static class SequenceExtensions
    {
        /// <summary>
        /// The items that are not null, lazily.
        /// </summary>
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> items) where T : class
        {
            return items.Where(item => item != null);
        }

        /// <summary>
        /// Splits the items in one pass into those matching the predicate and the others, keeping
        /// their order.
        /// </summary>
        public static void Bucketize<T>(this IEnumerable<T> items, Func<T, bool> predicate, out IEnumerable<T> matching, out IEnumerable<T> notMatching)
        {
            var matchingItems = new List<T>();
            var notMatchingItems = new List<T>();
            foreach (var item in items)
            {
                (predicate(item) ? matchingItems : notMatchingItems).Add(item);
            }

            matching = matchingItems;
            notMatching = notMatchingItems;
        }
    }
}
