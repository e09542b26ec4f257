using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VelreRa.Extensions {
	public static class StringExtensions {
		/// <summary>
		/// Ids cannot contain dots, so the split falls at the last dot: "a.b.c" gives namespace
		/// "a.b" and id "c".
		/// </summary>
		private const string NAMESPACE_ID_PATTERN = @"^([a-zA-Z_0-9\.]+)\.([a-zA-Z_0-9]+)$";

		public static string FirstLetterToUpper(this string @string) {
			if (@string == null) {
				return null;
			}

			// The result depends on the current UI culture; the invariant variant below does not.
			var textInfo = System.Globalization.CultureInfo.CurrentUICulture.TextInfo;
			if (@string.Length > 1) {
				return textInfo.ToUpper(@string[0]) + @string.Substring(1);
			}

			return textInfo.ToUpper(@string);
		}

		public static string FirstLetterToUpperInvariant(this string @string) {
			if (@string == null) {
				return null;
			}

			if (@string.Length > 1) {
				return char.ToUpperInvariant(@string[0]) + @string.Substring(1);
			}

			return @string.ToUpperInvariant();
		}

		/// <summary>
		/// Replace characters in string.
		/// </summary>
		/// <param name="string">Original string</param>
		/// <param name="charsToRemove">Chars to replace</param>
		/// <param name="newChar">New char to replace every other one</param>
		/// <returns>Modified string</returns>
		public static string ReplaceChars(this string @string, char[] charsToRemove, char newChar) {
			// An empty char array returns the input unchanged; charsToRemove must not be null.
			if (string.IsNullOrEmpty(@string) || !charsToRemove.Any()) {
				return @string;
			}

			// Regex.Escape leaves ']' and '-' as they are. Inside a character class they would
			// close the class or form a range, so "a-z" would match every letter between a and z.
			Regex regex = new Regex("[" + Regex.Escape(new string(charsToRemove)).Replace("]", @"\]").Replace("-", @"\-") + "]");
			return regex.Replace(@string, newChar.ToString());
		}

		/// <summary>
		/// Extracts namespace and identifier from a string. Caters for cases when no namespace provided.
		/// </summary>
		/// <param name="namespaceAndId">Original string</param>
		/// <param name="namespacePart">Namespace part</param>
		/// <param name="idPart">Identifier part</param>
		public static void ExtractNamespaceAndId(this string namespaceAndId, out string namespacePart, out string idPart) {
			Match match = Regex.Match(namespaceAndId, NAMESPACE_ID_PATTERN);
			if (match.Success) {
				namespacePart = match.Groups[1].Value;
				idPart = match.Groups[2].Value;
			} else {
				// Input with no dot, or with characters outside the pattern, is treated as a bare
				// id with no namespace.
				namespacePart = null;
				idPart = namespaceAndId;
			}
		}

		/// <summary>
		/// Escapes a string for inclusion into JavaScript string. Includes conversion of special characters into control sequences
		/// as well as escaping of double quotes, '&lt;', '&gt;' and '''.
		/// </summary>
		/// <param name="value">The string to escape</param>
		/// <param name="addDoubleQuotes">'True' to enclose the returning string in double quotes</param>
		/// <returns>Escaped string</returns>
		public static string JavaScriptEscape(this string value, bool addDoubleQuotes) {
			if (string.IsNullOrEmpty(value)) {
				return addDoubleQuotes ? "\"\"" : string.Empty;
			}

			int len = value.Length;
			bool hasEscapedChar = false;

			// This first pass lets inputs with nothing to escape skip the StringBuilder. Its
			// character set must cover everything the second loop rewrites.
			for (int index = 0; index < len; index++) {
				char c = value[index];
				if ((c >= 0 && c <= 31) || c == '"' || c == '\'' || c == '<' || c == '>' || c == '\\') {
					hasEscapedChar = true;
					break;
				}
			}

			if (!hasEscapedChar) {
				return addDoubleQuotes ? '"' + value + '"' : value;
			}

			var sb = new StringBuilder();

			if (addDoubleQuotes) {
				sb.Append('"');
			}

			for (int index = 0; index < len; index++) {
				char c = value[index];
				if ((c >= 0 && c <= 7) || c == 11 || (c >= 14 && c <= 31) || c == '\'' || c == '<' || c == '>') {
					sb.AppendFormat("\\u{0:x4}", (int)c);
					continue;
				}

				switch ((int)c) {
					case 8:
						sb.Append("\\b");
						continue;
					case 9:
						sb.Append("\\t");
						continue;
					case 10:
						sb.Append("\\n");
						continue;
					case 12:
						sb.Append("\\f");
						continue;
					case 13:
						sb.Append("\\r");
						continue;

					case 34:
						sb.Append("\\\"");
						continue;

					case 92:
						sb.Append("\\\\");
						continue;

					case 11:
					default:
						sb.Append(c);
						break;
				}
			}

			if (addDoubleQuotes) {
				sb.Append('"');
			}

			return sb.ToString();
		}

		/// <summary>
		/// Delimits string with a provided value (e.g. value1,value2,value3) or returns 'value' if 'original' was empty.
		/// </summary>
		/// <param name="original">Original string</param>
		/// <param name="value">Value to concat with</param>
		/// <param name="delimiter">A delimiter</param>
		/// <returns>Delimited collection of values</returns>
		public static string ConcatWithDelimiter(this string original, string value, string delimiter) {
			// The result is never null, and the delimiter appears only when both sides are
			// non-empty.
			if (string.IsNullOrEmpty(original) && string.IsNullOrEmpty(value)) {
				return string.Empty;
			}

			if (string.IsNullOrEmpty(original)) {
				return value;
			}

			if (string.IsNullOrEmpty(value)) {
				return original;
			}

			return original + delimiter + value;
		}

		/// <summary>
		/// Removes all occurences of given value from the original string.
		/// </summary>
		/// <param name="original">Original string</param>
		/// <param name="valueToRemove">Value to remove</param>
		/// <returns>New string</returns>
		public static string RemoveOccurencesOf(this string original, string valueToRemove) {
			// valueToRemove must be non-empty, because string.Replace rejects an empty search
			// value.
			return original.Replace(valueToRemove, string.Empty);
		}
	}
}
