/*
 * Renders a ';'-separated sequence of units (field names, quoted literals and DATE_FORMAT calls)
 * by concatenating their outputs with nothing between them. TryParse matches the whole input, then
 * parses each captured unit; one unparsable unit rejects the whole mapping.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace LorleRix.DomainEntity.Dossier
{
    class TextMapping : DossierSummary
    {
        private readonly IEnumerable<IDossierSummary> _internalMappings;

        private static readonly Regex s_TextRegex = new Regex(
            $"^{DossierSummaryRegexUtil.TextMapping}$",
            DossierSummaryRegexUtil.DefaultRegexOptions);

        private TextMapping(IEnumerable<IDossierSummary> internalMappings)
        {
            _internalMappings = internalMappings;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var regexMatch = s_TextRegex.Match(plusInfo);
            // The pattern is anchored, so for non-empty input only a match spanning the whole
            // string has equal length; a failed match has length zero.
            if (regexMatch.Length != plusInfo.Length)
                return CancelCreation(out mapping);

            var internMappings = new List<IDossierSummary>();
            foreach (Capture captureGroup in regexMatch.Groups["innerMapping"].Captures)
            {
                var captureValue = captureGroup.Value;
                // Units are tried as field, literal, then date format; the anchored or full-span
                // checks let at most one succeed.
                if (FieldMapping.TryParse(captureValue, out var subMapping) ||
                    PlainTextMapping.TryParse(captureValue, out subMapping) ||
                    DateFormatMapping.TryParse(captureValue, out subMapping))
                {
                    internMappings.Add(subMapping);
                    continue;
                }

                return CancelCreation(out mapping);

            }
            mapping = new TextMapping(internMappings);
            return true;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            // Every unit is rendered once, and Zip pairs each unit with its output; e.g. NAME;"
            // ";CITY giving "A", " ", "B" concatenates to "A B".
            var innerMappings = _internalMappings.Select(mapping => mapping.GenerateSummary(dataObject)).ToList();
            // If any non-literal unit is blank, the whole group is blank. For example, NAME;", ";CITY with
            // CITY empty gives "", not "Smith, ".
            return _internalMappings.Zip(innerMappings, (m, s) => !(m is PlainTextMapping) && string.IsNullOrWhiteSpace(s)).Any(blank => blank)
                ? string.Empty
                : string.Concat(innerMappings);
        }
    }
}
