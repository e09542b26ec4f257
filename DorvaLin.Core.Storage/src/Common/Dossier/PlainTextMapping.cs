/*
 * A literal piece of template text that renders the same string for every data object. TryParse
 * strips the enclosing quotes from input such as 'Room ' and keeps the text between them.
 */
using LorleRix.DomainEntity;
using System;
using System.Text.RegularExpressions;
using VelreRa.Extensions;

namespace DorvaLin.Core.Storage.Common.Dossier
{
    public class PlainTextMapping : DossierSummary
    {
        public static readonly Regex PlainTextRegex = new Regex(DossierSummaryRegexUtil.PlainText, DossierSummaryRegexUtil.DefaultRegexOptions, TimeSpan.FromSeconds(5));

        private readonly string _plainText;

        private PlainTextMapping(string plainText)
        {
            _plainText = plainText;
        }

        public override string GenerateSummary(IDataObject dataObject)
        {
            return _plainText;
        }

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var plainTextMatch = PlainTextRegex.Match(plusInfo);

            // The pattern is not anchored, so the match length must equal the input length. For
            // 'a'b the match 'a' covers three of the four characters, so the input is rejected.
            if (plainTextMatch.Success && plainTextMatch.Length == plusInfo.Length)
            {
                var plainText = plainTextMatch.Groups["text"].Value;
                mapping = new PlainTextMapping(plainText);
                return true;
            }

            return CancelCreation(out mapping);
        }
    }
}
