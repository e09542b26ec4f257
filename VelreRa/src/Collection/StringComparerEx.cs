using System;

namespace VelreRa.Collection
{
    public static class StringComparerEx
    {
        /// <summary>
        /// One shared ordinal, case-insensitive comparer for keyed collections, so "Task" and
        /// "TASK" are the same key.
        /// </summary>
        public static StringComparer CachedOrdinalIgnoreCase { get; } = StringComparer.OrdinalIgnoreCase;
    }
}
