/*
 * Defines the grammar of summary expressions as composable pattern strings: field names, quoted
 * text and DATE_FORMAT calls are units, units joined by ';' form a text mapping, DELIMITER parts
 * join text mappings, and IF/THEN/ELSE wraps either kind. Each mapping class anchors the piece it
 * needs and reads its named groups.
 */
using System.Text.RegularExpressions;

namespace LorleRix.DomainEntity.Dossier
{
    public static class DossierSummaryRegexUtil
    {
        /// <summary>
        /// Keywords and field names match in any case, and with ExplicitCapture only the named
        /// groups capture.
        /// </summary>
        public const RegexOptions DefaultRegexOptions =
            RegexOptions.IgnoreCase |
            RegexOptions.IgnorePatternWhitespace |
            RegexOptions.CultureInvariant |
            RegexOptions.ExplicitCapture;

        #region FieldRegex
        /// <summary>
        /// A letter followed by letters, digits, '$' or '_', e.g. START_DT; a leading digit does
        /// not match.
        /// </summary>
        public  const string FieldName = @"[a-z]+([a-z0-9$_])*";
        #endregion

        #region PlainTextRegex
        /// <summary>
        /// Single or double quotes, closed by the same quote; lazy, so "a'b" yields the text a'b
        /// and the text ends at the first matching quote.
        /// </summary>
        public  const string PlainText = @"(?'escape'[""'])(?'text'.*?)\k'escape'";
        #endregion

        #region DateFormatRegex
        public static readonly string DateFormat = @"DATE_FORMAT\(\s*" +
                                                             $"(?'fieldname'{FieldName})" +
                                            @"\s*,\s*" +
                                                             $"{PlainText}" +
                                            @"\s*\)";
        #endregion

        #region TextMappingRegex
        /// <summary>
        /// The innerMapping group gives one capture per unit, which TextMapping.TryParse walks.
        /// </summary>
        private static readonly string s_SingleTextMapping = "(?'innerMapping'(" + FieldName + "|" + PlainText + "|" + DateFormat + "))";

        public static readonly string TextMapping = s_SingleTextMapping + "(;" + s_SingleTextMapping + ")*";

        #endregion

        #region DelimiterMappingRegex
        public static readonly string DelimiterMapping =
            @"\(\s*" + 
                                                            $"(?'delimiterStart'{TextMapping})" + 
                                            @"\s*\)" + 
                                @"(?'delimiterEnd'\s*DELIMITER:\s*" +
                                                            $"{PlainText}" +
                                            @"\s*\(\s*" +
                                                            $"{TextMapping}" +
                                            @"\s*\))+";

        public static readonly string DelimiterEndMapping = @"\s*DELIMITER:\s*" + 
                                                            $"(?'delimiter'{PlainText})" +
                                            @"\s*\(\s*" +
                                                            $"(?'textMapping'{TextMapping})" +
                                            @"\s*\)";
        #endregion

        #region IfMappingRegex
        /// <summary>
        /// Both alternatives sit inside the then/else groups, so this '|' does not split the IF
        /// pattern.
        /// </summary>
        private static readonly string RegularMapping = $"{TextMapping}|{DelimiterMapping}";

        /// <summary>
        /// Compares a field with quoted text or an unsigned integer, e.g. STATUS = 'open' or PRIO =
        /// 2.
        /// </summary>
        public static readonly string Condition = $"(?'fieldname'{FieldName})" + @"\s*=\s*" + @"(" + PlainText + "|" + @"(?'int'[0-9]+)" + @")";

        public static readonly string IfMapping = @"^IF\s*" +
                                                 $"(?'condition'{Condition})" +
                                          @"\s*THEN\s*" +
                                                 $"(?'then'{RegularMapping})" +
                                          @"\s*ELSE\s*" +
                                                 $"(?'else'{RegularMapping})$";

        #endregion
    }
}
