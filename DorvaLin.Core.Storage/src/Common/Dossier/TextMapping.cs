/*
 * Renders a semicolon-separated list of parts by joining their outputs in order. Each part is a
 * field name, a quoted literal or a DATE_FORMAT call. TryParse matches the whole list, then parses
 * each captured part as a field, a literal or a date format, in that order, and fails if a part
 * matches none. GenerateSummary applies its blank rule before joining.
 */
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal class TextMapping : DossierSummary
    {
        private static readonly Regex s_TextRegex = new Regex("^" + DossierSummaryRegexUtil.TextMapping + "$", DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));

        private readonly IEnumerable<IDossierSummary> _internalMappings;

        private TextMapping(IEnumerable<IDossierSummary> internalMappings)
        {
            _internalMappings = internalMappings;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var textMatch = s_TextRegex.Match(plusInfo);
            // A failed match has length 0, so any non-empty input that does not fully match is
            // rejected. An empty input passes and yields a mapping with no parts, which renders as
            // an empty string.
            if (textMatch.Length != plusInfo.Length)
            {
                return CancelCreation(out mapping);
            }

            var allInnerMappings = new List<IDossierSummary>();

            // innerMapping repeats once per part, so Captures lists the parts in template order.
            // For example, name;' - ';DATE_FORMAT(created,'Date') gives three captures.
            foreach (var innerMappingCapture in textMatch.Groups["innerMapping"].Captures)
            {
                var innerMapping = ((Capture)innerMappingCapture).Value;
                IDossierSummary mappingResult;
                var isValidMapping = FieldMapping.TryParse(innerMapping, out mappingResult)
                    || PlainTextMapping.TryParse(innerMapping, out mappingResult)
                    || DateFormatMapping.TryParse(innerMapping, out mappingResult);

                if (!isValidMapping)
                {
                    return CancelCreation(out mapping);
                }

                allInnerMappings.Add(mappingResult);
            }

            mapping = new TextMapping(allInnerMappings);
            return true;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            var summaries = _internalMappings.Select(mapping => mapping.GenerateSummary(dataObject)).ToList();
            // If every non-literal part is blank the result is empty, so literals alone produce no
            // output: 'Room ';room with an empty room gives "" and not "Room ". A template of
            // literals only, such as a THEN 'Open' branch, still gives its text.
            var nonLiteralSummaries = _internalMappings
                .Zip(summaries, (mapping, summary) => new { mapping, summary })
                .Where(part => !(part.mapping is PlainTextMapping))
                .Select(part => part.summary)
                .ToList();
            // Zip pairs the mappings with their outputs by position. Example: a;' ';b with a = X
            // and b empty gives the non-literal outputs X and empty. These are not all blank, so
            // the result is 'X '.
            if ((nonLiteralSummaries.Count > 0 ? nonLiteralSummaries : summaries).All(string.IsNullOrWhiteSpace))
            {
                return string.Empty;
            }

            return string.Concat(summaries);
        }
    }
}
