/*
 * Joins strings with a separator after skipping null and empty ones, so Join(", ", "a", "", null,
 * "b") gives "a, b".
 */
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Util
{
    public class StringUtil
    {
        public static string Join(string separator, params string[] strings)
        {
            return Join(separator, strings.AsEnumerable());
        }

        public static string Join(string separator, IEnumerable<string> strings)
        {
            return string.Join(separator, strings.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
