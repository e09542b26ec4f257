/*
 * Tests whether a data object's field equals a fixed value parsed from field = 'text' or field =
 * number. The compare value is kept as a string or an int; when the field holds a bool it is
 * converted first, so ACTIVE = 1 or ACTIVE = 'true' can match a boolean field.
 */
using System.Text.RegularExpressions;
using VelreRa.Logging;
using System;

namespace LorleRix.DomainEntity.Dossier
{
    sealed class MappingCondition
    {
        private readonly FieldName _fieldName;
        /// <summary>
        /// Either a string or a boxed int, depending on which constructor TryParse chose.
        /// </summary>
        private readonly object _compareValue;

        private static readonly Regex s_ConditionRegex = new Regex(
            $"^{DossierSummaryRegexUtil.Condition}$",
            DossierSummaryRegexUtil.DefaultRegexOptions);

        private static readonly ILogger s_Logger = LogManager.Get<MappingCondition>();

        private MappingCondition(FieldName fieldName, string compareValue)
        {
            _fieldName = fieldName;
            _compareValue = compareValue;
        }

        private MappingCondition(FieldName fieldName, int compareValue)
        {
            _fieldName = fieldName;
            _compareValue = compareValue;
        }

        public bool Matches(IDataObject dataObject)
        {
            var fieldValue = dataObject.GetField(_fieldName);
            var convertedCompareValue = ConvertCompareValue(fieldValue);
            // A null field never matches. Equality uses the field value's own Equals, so a string
            // compare value matches only a string field with identical, case-sensitive text.
            return fieldValue != null && fieldValue.Equals(convertedCompareValue);
        }


        /// <summary>
        /// Convert.ToBoolean maps any nonzero int to true and accepts "true" or "false" in any
        /// case; other text such as 'yes' throws, is logged, and the raw value is compared, which
        /// cannot equal a bool.
        /// </summary>
        private object ConvertCompareValue(object value)
        {
            try
            {
                if (value is bool)
                    return Convert.ToBoolean(_compareValue);
            }
            catch (Exception e)
            {
                s_Logger.Warn($"Failed to convert compare value '{_compareValue}' to type {value?.GetType()} when it should be compared to '{value}'", e);
            }
            return _compareValue;
        }

        public static bool TryParse(string conditionString, out MappingCondition condition)
        {
            var match = s_ConditionRegex.Match(conditionString);
            if (!match.Success)
                return Cancel(out condition);

            var fieldName = match.Groups["fieldname"].Value;

            // This group also succeeds for empty quotes, so FIELD = '' compares against an empty
            // string.
            var textGroup = match.Groups["text"];
            if (textGroup.Success)
            {
                condition = new MappingCondition((FieldName)fieldName, textGroup.Value);
                return true;
            }

            var compareIntGroup = match.Groups["int"];
            if (compareIntGroup.Success)
            {
                condition = new MappingCondition((FieldName)fieldName, int.Parse(compareIntGroup.Value));
                return true;
            }

            return Cancel(out condition);
        }

        private static bool Cancel(out MappingCondition condition)
        {
            condition = null;
            return false;
        }
    }
}
