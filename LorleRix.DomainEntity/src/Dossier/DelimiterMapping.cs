/*
 * Joins several text mappings with literal delimiters, written as (first) followed by one or more
 * DELIMITER: 'sep' (mapping) parts. Each optional part adds its delimiter and text only when its
 * mapping yields non-blank text, so missing values leave no dangling separators. TryParse matches
 * the whole expression, then matches every repeated tail again to pair each delimiter with its
 * mapping.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace LorleRix.DomainEntity.Dossier
{
    class DelimiterMapping : DossierSummary
    {
        private readonly TextMapping _firstMapping;
        /// <summary>
        /// Delimiter and mapping pairs in source order; each delimiter is emitted only before its
        /// own mapping's text.
        /// </summary>
        private readonly List<Tuple<PlainTextMapping, TextMapping>> _optionalMappings;

        private static readonly Regex s_DelimiterRegex = new Regex(
            $"^{DossierSummaryRegexUtil.DelimiterMapping}$", 
            DossierSummaryRegexUtil.DefaultRegexOptions);

        /// <summary>
        /// Unanchored because it is applied to a single captured tail, which already matched as
        /// part of the full expression.
        /// </summary>
        private static readonly Regex s_DelimiterEndRegex = new Regex(
            $"{DossierSummaryRegexUtil.DelimiterEndMapping}",
            DossierSummaryRegexUtil.DefaultRegexOptions);

        private DelimiterMapping(TextMapping firstMapping, List<Tuple<PlainTextMapping, TextMapping>> optionalMappings)
        {
            _firstMapping = firstMapping;
            _optionalMappings = optionalMappings;
        }

        /// <summary>
        /// Example: first gives "A", parts (", ", "B") and (" - ", blank) give "A, B". If the first
        /// is empty and a part gives "B", the result is "B" with no leading delimiter.
        /// </summary>
        public override string GenerateSummary(IDataObject dataObject)
        {
            var innerSummary = _firstMapping.GenerateSummary(dataObject);
            foreach (var optionalMapping in _optionalMappings)
            {

                var generatedSummary = optionalMapping.Item2.GenerateSummary(dataObject);
                if (!string.IsNullOrWhiteSpace(generatedSummary))
                {
                    var delimiter = optionalMapping.Item1.GenerateSummary(dataObject);
                    if (!string.IsNullOrEmpty(innerSummary))
                        innerSummary += delimiter + generatedSummary;

                    else
                        innerSummary = generatedSummary;
                }
            }

            return innerSummary;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var match = s_DelimiterRegex.Match(plusInfo);
            if (!match.Success)
                return CancelCreation(out mapping);

            if (!TextMapping.TryParse(match.Groups["delimiterStart"].Value, out var firstMappingDossierSummary))
                return CancelCreation(out mapping);

            var optionalMappings = new List<Tuple<PlainTextMapping, TextMapping>>();
            // The full pattern names only the whole tail, so each captured tail is matched again
            // with DelimiterEndMapping to pull out its quoted delimiter and its text mapping.
            foreach (Capture capture in match.Groups["delimiterEnd"].Captures)
            {
                var optionalMappingsMatch = s_DelimiterEndRegex.Match(capture.Value);

                var optionalMappingDelimiter = optionalMappingsMatch.Groups["delimiter"].Value;
                var optionalMappingTextMapping = optionalMappingsMatch.Groups["textMapping"].Value;

                if (!PlainTextMapping.TryParse(optionalMappingDelimiter, out var optionalMappingsDossierSummaryDelimiter))
                    CancelCreation(out mapping);

                if (!TextMapping.TryParse(optionalMappingTextMapping, out var optionalMappingsDossierSummaryTextMapping))
                    CancelCreation(out mapping);

                var optionalMappingPair = new Tuple<PlainTextMapping, TextMapping>(
                    (PlainTextMapping)optionalMappingsDossierSummaryDelimiter, 
                    (TextMapping)optionalMappingsDossierSummaryTextMapping);

                optionalMappings.Add(optionalMappingPair);
            }

            mapping = new DelimiterMapping((TextMapping)firstMappingDossierSummary, optionalMappings);
            return true;
        }
    }
}
