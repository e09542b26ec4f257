using System.Linq;

namespace VelreRa.Extensions
{
    public static class StringWhiteSpaceExtensions
    {
        /// <summary>
        /// Removes every white space character, not only those at the ends: " my tenant " gives
        /// "mytenant".
        /// </summary>
        public static string TrimWhiteSpaces(this string value)
        {
            return new string(value.Where(character => !char.IsWhiteSpace(character)).ToArray());
        }
    }
}
