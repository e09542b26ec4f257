/*
 * Holds the pattern pieces of the summary template grammar. They build from field names and quoted
 * text up to text lists, delimiter chains and IF conditions, and each mapping class anchors the
 * piece it needs.
 */
using System.Text.RegularExpressions;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    public static class DossierSummaryRegexUtil
    {
        /// <summary>
        /// ExplicitCapture makes unnamed groups non-capturing, so code reads results only by group
        /// name. IgnoreCase makes keywords and field names case-insensitive.
        /// </summary>
        public const RegexOptions DefaultRegexOptions = RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant;

        /// <summary>
        /// A field name starts with a letter, followed by letters, digits, $ or _.
        /// </summary>
        public const string FieldName = "[a-z]+([a-z0-9$_])*";

        /// <summary>
        /// The text ends at the next occurrence of the opening quote character. So 'a"b' is one
        /// literal, but a quote of the same kind as the opener cannot appear inside it.
        /// </summary>
        public const string PlainText = "(?'escape'[\"'])(?'text'.*?)\\k'escape'";

        public static readonly string DateFormat = $"DATE_FORMAT\\(\\s*(?'fieldname'{FieldName})\\s*,\\s*{PlainText}\\s*\\)";

        private static readonly string s_SingleTextMapping = $"(?'innerMapping'({FieldName}|{PlainText}|{DateFormat}))";
        /// <summary>
        /// Parts are joined by ';'. Each part is captured under innerMapping, and TextMapping reads
        /// those captures.
        /// </summary>
        public static readonly string TextMapping = s_SingleTextMapping + "(;" + s_SingleTextMapping + ")*";

        public static readonly string DelimiterMapping = $@"\(\s*(?'delimiterStart'{TextMapping})\s*\)(?'delimiterEnd'\s*DELIMITER:\s*{PlainText}\s*\(\s*{TextMapping}\s*\))+";
        public static readonly string DelimiterEndMapping = $@"\s*DELIMITER:\s*(?'delimiter'{PlainText})\s*\(\s*(?'textMapping'{TextMapping})\s*\)";

        private static readonly string RegularMapping = $"{TextMapping}|{DelimiterMapping}";

        public static readonly string Condition = $"(?'fieldname'{FieldName})\\s*=\\s*({PlainText}|(?'int'[0-9]+))";
        public static readonly string IfMapping = $"^IF\\s*(?'condition'{Condition})\\s*THEN\\s*(?'then'{RegularMapping})\\s*ELSE\\s*(?'else'{RegularMapping})$";
    }
}
