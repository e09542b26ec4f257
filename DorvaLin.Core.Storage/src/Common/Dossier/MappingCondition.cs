/*
 * Tests whether a field of a data object equals a fixed value taken from an IF clause. TryParse
 * reads field = 'text' or field = digits and stores the value as a string or an int. Matches
 * fetches the field and converts the stored value to bool when the field holds a bool. It then
 * compares the two with Equals.
 */
using System;
using System.Text.RegularExpressions;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using VelreRa.Logging;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal sealed class MappingCondition
    {
        private static readonly ILogger s_Logger = LogManager.Get<MappingCondition>();

        private static readonly Regex s_ConditionRegex = new Regex("^" + DossierSummaryRegexUtil.Condition + "$", DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));

        private readonly FieldName _fieldName;
        /// <summary>
        /// Holds a boxed string or int. Equals on boxed values also compares runtime type, so an
        /// int field equals 5 but a field of another numeric type holding 5 does not. A string
        /// value never equals a numeric field.
        /// </summary>
        private readonly object _compareValue;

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

            if (fieldValue == null)
            {
                return false;
            }

            return fieldValue.Equals(convertedCompareValue);
        }

        private object ConvertCompareValue(object value)
        {
            try
            {
                // Convert.ToBoolean turns 'true' or 'FALSE' into a bool, and turns an int into
                // true when it is non-zero. So active = 1 matches a true field. Text such as 'yes'
                // throws and is logged, and the unconverted value is returned, which then never
                // equals the bool.
                if (value is bool)
                {
                    return Convert.ToBoolean(_compareValue);
                }
            }
            catch (Exception e)
            {
                s_Logger.Warn($"Failed to convert compare value '{_compareValue}' to type {value?.GetType()} when it should be compared to '{value}'", e);
                //fall through
            }

            return _compareValue;
        }

        public static bool TryParse(string conditionString, out MappingCondition condition)
        {
            var conditionMatch = s_ConditionRegex.Match(conditionString);
            if (!conditionMatch.Success)
            {
                return Cancel(out condition);
            }

            var fieldNameString = conditionMatch.Groups["fieldname"].Value;

            // The text group succeeds only when a quoted value was matched; otherwise the int
            // group holds the digits.
            var textCondition = conditionMatch.Groups["text"];
            if (textCondition.Success)
            {
                condition = new MappingCondition(fieldNameString, textCondition.Value);
                return true;
            }

            var intCondition = conditionMatch.Groups["int"];
            if (intCondition.Success)
            {
                // The pattern allows any number of digits, so a value above int.MaxValue throws
                // OverflowException out of TryParse.
                condition = new MappingCondition(fieldNameString, int.Parse(intCondition.Value));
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
