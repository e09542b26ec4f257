using System.Collections.Generic;

namespace VelreRa.Extensions
{
    /// <summary>
    /// A selector in the TryGet form: it gives a result and says whether it has one.
    /// </summary>
    public delegate bool TryFunc<in TSource, TResult>(TSource source, out TResult result);

    public static class SelectionExtensions
    {
        /// <summary>
        /// The results of the items for which the selector succeeds, lazily and in order; items it
        /// fails for are dropped.
        /// </summary>
        public static IEnumerable<TResult> SelectByTry<TSource, TResult>(this IEnumerable<TSource> source, TryFunc<TSource, TResult> selector)
        {
            foreach (var item in source)
            {
                if (selector(item, out var result))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// The sequence itself when it already is a read-only list, else a list copy of it.
        /// </summary>
        public static IReadOnlyList<T> ToReadOnlyListOrSelf<T>(this IEnumerable<T> source)
        {
            return source as IReadOnlyList<T> ?? new List<T>(source);
        }

        /// <summary>
        /// The sequence itself when it already is a read-only collection, else a list copy of it.
        /// </summary>
        public static IReadOnlyCollection<T> ToReadOnlyCollectionOrSelf<T>(this IEnumerable<T> source)
        {
            return source as IReadOnlyCollection<T> ?? new List<T>(source);
        }
    }
}
