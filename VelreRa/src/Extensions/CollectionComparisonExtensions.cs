using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Extensions
{
    /// <summary>
    /// Small sequence helpers. Added for LorleRix.DomainEntity (part 027), whose files call them.
    /// </summary>
    public static class CollectionComparisonExtensions
    {
        /// <summary>
        /// A sequence holding just this item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// True when both sequences hold the same items the same number of times, in any order.
        /// Two null sequences are equivalent; a null and a non-null one are not.
        /// </summary>
        public static bool EquivalentIgnoreOrder<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }

            var counts = new Dictionary<Wrapper<T>, int>();
            foreach (var item in first)
            {
                var key = new Wrapper<T>(item);
                counts[key] = counts.TryGetValue(key, out var count) ? count + 1 : 1;
            }
            foreach (var item in second)
            {
                var key = new Wrapper<T>(item);
                if (!counts.TryGetValue(key, out var count) || count == 0)
                {
                    return false;
                }
                counts[key] = count - 1;
            }
            return counts.Values.All(count => count == 0);
        }

        /// <summary>
        /// Adds every item to the collection (for sets and other collections without AddRange).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Lets null items take part in the dictionary count.
        /// </summary>
        private readonly struct Wrapper<T> : IEquatable<Wrapper<T>>
        {
            private readonly T _item;

            public Wrapper(T item)
            {
                _item = item;
            }

            public bool Equals(Wrapper<T> other)
            {
                return EqualityComparer<T>.Default.Equals(_item, other._item);
            }

            public override bool Equals(object obj)
            {
                return obj is Wrapper<T> other && Equals(other);
            }

            public override int GetHashCode()
            {
                return _item == null ? 0 : EqualityComparer<T>.Default.GetHashCode(_item);
            }
        }
    }
}
