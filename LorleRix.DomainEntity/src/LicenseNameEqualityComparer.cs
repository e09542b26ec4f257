/*
 * Compares license and module names ordinally without regard to case, for use as a set or
 * dictionary comparer; Default is one shared instance.
 */
using System;
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// License and module names compare without regard to letter case.
    /// </summary>
    public class LicenseNameEqualityComparer : IEqualityComparer<string>
    {
        public static LicenseNameEqualityComparer Default { get; } = new LicenseNameEqualityComparer();

        public bool Equals(string x, string y)
        {
            return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            // A null name hashes to 0, which matches Equals treating two nulls as equal.
            return obj == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
        }
    }
}
