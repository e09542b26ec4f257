/*
 * Joins several text templates with separators, putting a separator only between parts that
 * produced text. TryParse splits a template of the form (first) DELIMITER: 'sep' (next) ... into a
 * leading TextMapping and a list of separator and template pairs. GenerateSummary renders the
 * leading part. It then appends each later part, preceded by its own separator, whenever that part
 * is not blank.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VelreRa.Extensions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    internal class DelimiterMapping : DossierSummary
    {
        private static readonly Regex s_DelimiterRegex = new Regex("^" + DossierSummaryRegexUtil.DelimiterMapping + "$", DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));
        /// <summary>
        /// This pattern is not anchored. It re-splits each repeated delimiterEnd capture, because
        /// the outer pattern does not name the separator and template inside each repetition.
        /// </summary>
        private static readonly Regex s_DelimiterEndRegex = new Regex(DossierSummaryRegexUtil.DelimiterEndMapping, DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));

        private readonly TextMapping _firstMapping;
        private readonly List<Tuple<PlainTextMapping, TextMapping>> _optionalMappings;

        private DelimiterMapping(TextMapping firstMapping, List<Tuple<PlainTextMapping, TextMapping>> optionalMappings)
        {
            _firstMapping = firstMapping;
            _optionalMappings = optionalMappings;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            var summary = _firstMapping.GenerateSummary(dataObject);

            // Example: the leading part renders empty, then the pairs (', ', A) and (' / ', B)
            // render 'A' and 'B'. 'A' is taken with no leading separator, then ' / B' is appended,
            // giving 'A / B'. A blank part is skipped together with its separator.
            foreach (var tuple in _optionalMappings)
            {
                var mappedPart = tuple.Item2.GenerateSummary(dataObject);

                if (!string.IsNullOrWhiteSpace(mappedPart))
                {
                    var delimiter = tuple.Item1.GenerateSummary(dataObject);

                    if (!string.IsNullOrEmpty(summary))
                    {
                        summary = summary + delimiter + mappedPart;
                    }
                    else
                    {
                        summary = mappedPart;
                    }
                }
            }

            return summary;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var delimiterMatch = s_DelimiterRegex.Match(plusInfo);
            if (!delimiterMatch.Success)
            {
                return CancelCreation(out mapping);
            }

            var delimiterStartGroup = delimiterMatch.Groups["delimiterStart"];

            if (!TextMapping.TryParse(delimiterStartGroup.Value, out var firstMapping))
            {
                return CancelCreation(out mapping);
            }

            var optionalMappings = new List<Tuple<PlainTextMapping, TextMapping>>();

            // Captures holds one entry for each repetition of the DELIMITER clause, in input
            // order. This keeps the pairs in template order.
            var delimiterEndCaptures = delimiterMatch.Groups["delimiterEnd"].Captures;

            foreach (Capture delimiterEndCapture in delimiterEndCaptures)
            {
                var delimiterEndMatch = s_DelimiterEndRegex.Match(delimiterEndCapture.Value);
                var delimiterText = delimiterEndMatch.Groups["delimiter"].Value;
                var textMappingText = delimiterEndMatch.Groups["textMapping"].Value;
                // The delimiter group still holds its quotes, and PlainTextMapping.TryParse strips
                // them. If any separator or template fails to parse, the whole template is
                // rejected.
                if (!PlainTextMapping.TryParse(delimiterText, out var delimiter))
                {
                    return CancelCreation(out mapping);
                }
                if (!TextMapping.TryParse(textMappingText, out var textMapping))
                {
                    return CancelCreation(out mapping);
                }

                // The casts hold because each of these TryParse methods only creates its own type.
                var optional = new Tuple<PlainTextMapping, TextMapping>((PlainTextMapping)delimiter, (TextMapping)textMapping);
                optionalMappings.Add(optional);
            }

            mapping = new DelimiterMapping((TextMapping)firstMapping, optionalMappings);
            return true;
        }
    }
}
