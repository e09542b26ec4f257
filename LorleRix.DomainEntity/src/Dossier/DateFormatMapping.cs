/*
 * Renders a date field of a data object as text in one of three short formats, chosen by an
 * expression of the form DATE_FORMAT(field, 'precision'). TryParse builds the mapping from that
 * expression, and GenerateSummary reads the field as a nullable DateTime and formats it with the
 * current culture.
 */
using System;
using System.Text.RegularExpressions;

namespace LorleRix.DomainEntity.Dossier
{
    enum DossierSummaryDateFormat
    {
        Date,
        Time,
        DateTime
    }

    class DateFormatMapping : DossierSummary
    {
        private readonly FieldName _fieldName;
        private readonly DossierSummaryDateFormat _timePrecision;

        private static readonly Regex s_DateFormatRegex = new Regex(
            $"^{DossierSummaryRegexUtil.DateFormat}$",
            DossierSummaryRegexUtil.DefaultRegexOptions);

        private DateFormatMapping(FieldName fieldName, DossierSummaryDateFormat timePrecision)
        {
            _fieldName = fieldName;
            _timePrecision = timePrecision;
        }

        /// <summary>
        /// A null field value gives an empty string instead of a formatted date.
        /// </summary>
        public override string GenerateSummary(IDataObject dataObject) => 
            dataObject.GetField<DateTime?>(_fieldName)?.ToString(GetTimeFormatString())?? string.Empty;

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var match = s_DateFormatRegex.Match(plusInfo);
            if (!match.Success)
                return CancelCreation(out mapping);

            var fieldNameGroup = match.Groups["fieldname"];
            if (!fieldNameGroup.Success)
                return CancelCreation(out mapping);

            // The quoted text is matched to the enum ignoring case, so 'time' gives Time; anything
            // unrecognized, such as 'hours', falls back to DateTime.
            if (!Enum.TryParse(match.Groups["text"].Value, true, out DossierSummaryDateFormat timeFormat))
                timeFormat = DossierSummaryDateFormat.DateTime;

            mapping = new DateFormatMapping((FieldName)fieldNameGroup.Value, timeFormat);
            return true;
        }

        /// <summary>
        /// Maps precision to standard .NET format specifiers: "d" short date, "t" short time, "g"
        /// short date plus short time.
        /// </summary>
        private string GetTimeFormatString()
        {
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
