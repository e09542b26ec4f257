using System;

namespace VelreRa.Extensions
{
    /// <summary>
    /// Added for LorleRix.DomainEntity (part 027), whose converters call it.
    /// </summary>
    public static class StringComparisonExtensions
    {
        /// <summary>
        /// Ordinal comparison without regard to case; two nulls are equal.
        /// </summary>
        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
