using System.Collections.Generic;

namespace VelreRa.Extensions
{
    public static class ReadOnlyListExtensions
    {
        /// <summary>The index of the first item equal to <paramref name="item"/> (default equality), or -1.</summary>
        public static int IndexOf<T>(this IReadOnlyList<T> list, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < list.Count; i++)
            {
                if (comparer.Equals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
