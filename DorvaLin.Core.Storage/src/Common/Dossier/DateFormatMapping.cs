/*
 * Renders one date field of a data object as text at a chosen precision. TryParse reads a template
 * of the form DATE_FORMAT(field, 'Precision') into a mapping. GenerateSummary then reads the field
 * as a nullable DateTime. It formats the date with the standard .NET short-date, short-time or
 * general pattern that GetTimeFormatString picks.
 */
using System;
using System.Text.RegularExpressions;
using LorleRix.DomainEntity;
using VelreRa.Extensions;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal class DateFormatMapping : DossierSummary
    {
        private readonly FieldName _fieldName;
        private readonly DossierSummaryDateFormat _timePrecision;

        private DateFormatMapping(FieldName fieldName, DossierSummaryDateFormat timePrecision)
        {
            _fieldName = fieldName;
            _timePrecision = timePrecision;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            var fieldValue = dataObject.GetField<DateTime?>(_fieldName);

            var timeFormat = GetTimeFormatString();

            // A missing or null date gives an empty string, never null. Formatting passes a format
            // but no provider, so the output follows the current culture.
            return fieldValue?.ToString(timeFormat) ?? string.Empty;
        }

        private static readonly Regex s_DateFormatRegex = new Regex(
            $"^{DossierSummaryRegexUtil.DateFormat}$",
            DossierSummaryRegexUtil.DefaultRegexOptions,
            TimeSpan.FromSeconds(5));

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var dateMatch = s_DateFormatRegex.Match(plusInfo);
            if (!dateMatch.Success)
            {
                return CancelCreation(out mapping);
            }

            var fieldNameGroup = dateMatch.Groups["fieldname"];
            if (!fieldNameGroup.Success)
            {
                return CancelCreation(out mapping);
            }

            var textGroup = dateMatch.Groups["text"];
            // The precision name is parsed case-insensitively, so 'date' and 'DATE' both select
            // Date. Enum.TryParse also accepts a numeric string. Any name it cannot read falls
            // back to DateTime, which formats with "g".
            if (!Enum.TryParse(textGroup.Value, true, out DossierSummaryDateFormat dateFormat))
            {
                dateFormat = DossierSummaryDateFormat.DateTime;
            }

            mapping = new DateFormatMapping(fieldNameGroup.Value, dateFormat);
            return true;
        }

        private string GetTimeFormatString()
        {
            // "d" is the short date, "t" is the short time and "g" is short date plus short time.
            // Any other enum value also gets "g".
            switch (_timePrecision)
            {
                case DossierSummaryDateFormat.Date:
                    return "d";
                case DossierSummaryDateFormat.Time:
                    return "t";
                case DossierSummaryDateFormat.DateTime:
                    return "g";
                default:
                    return "g";
            }
        }
    }
}
