/*
 * Emits a fixed literal taken from a quoted string, ignoring the data object. TryParse accepts
 * only input that is one whole quoted string.
 */
using System.Text.RegularExpressions;

namespace LorleRix.DomainEntity.Dossier
{
    public class PlainTextMapping : DossierSummary
    {
        private readonly string _plainText;

        /// <summary>
        /// Unanchored, which is why TryParse also checks that the match spans the input: for "a"
        /// "b" the match covers only "a" and is rejected.
        /// </summary>
        public static readonly Regex PlainTextRegex = new Regex(
            DossierSummaryRegexUtil.PlainText,
            DossierSummaryRegexUtil.DefaultRegexOptions);

        private PlainTextMapping(string plainText)
        {
            _plainText = plainText;
        }

        public override string GenerateSummary(IDataObject dataObject) => _plainText;

        public static bool TryParse(string plusInfo, out IDossierSummary mapping)
        {
            var match = PlainTextRegex.Match(plusInfo);
            if (match.Success && match.Length == plusInfo.Length)
            {
                mapping = new PlainTextMapping(match.Groups["text"].Value);
                return true;
            }

            return CancelCreation(out mapping);
        }
    }
}
