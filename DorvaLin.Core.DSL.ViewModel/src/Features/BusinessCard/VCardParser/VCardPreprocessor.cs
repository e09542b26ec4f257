/*
 * Turns a raw vCard string into a VCardLines collection keyed by property. Preprocess joins
 * quoted-printable soft breaks, cuts out the text between the outline tokens and unfolds
 * continuation lines. It then splits the rest into non-blank lines and passes each one to
 * ParseLine, which splits it at the first colon.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    public sealed class VCardPreprocessor : IVCardPreprocessor
    {
        private const string V_CARD_BEGIN_TOKEN = "BEGIN:VCARD";
        private const string V_CARD_END_TOKEN = "END:VCARD";

        /// <summary>
        /// Singleline lets . cross line breaks, and the greedy .+ makes the match run from the
        /// first BEGIN:VCARD to the last END:VCARD.
        /// </summary>
        private static readonly Regex vCardRegex = new Regex(V_CARD_BEGIN_TOKEN + @"(?'content'.+)" + V_CARD_END_TOKEN, RegexOptions.Singleline);

        public VCardLines Preprocess(string vcardString)
        {
            var manuallyInterpretedString = RemoveTransferEncodedManualLineBreaks(vcardString);

            var content = vCardRegex.Match(manuallyInterpretedString);
            if (!content.Success)
            {
                throw MalformedVCardException.MissingFileOutline;
            }

            var value = content.Groups["content"].Value;

            // A CRLF followed by a space or tab is a folded continuation, so it is removed before
            // splitting. Splitting on both CR and LF with RemoveEmptyEntries copes with CRLF, LF
            // or CR endings.
            var elements = value.Replace("\r\n ", string.Empty).Replace("\r\n\t", string.Empty).Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Where(line => !string.IsNullOrWhiteSpace(line));

            // Keys that compare equal make ToDictionary throw ArgumentException.
            return new VCardLines(elements.Select(ParseLine).ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value));
        }

        private string RemoveTransferEncodedManualLineBreaks(string vcardString)
        {
            // Removes the encoded CR LF, the soft-break "=" and any line breaks after it, so
            // "Street=0D=0A=\r\nTown" becomes "StreetTown".
            return Regex.Replace(vcardString, @"=0D=0A=(\n|\r\n|\r\n\t)*", string.Empty);
        }

        private System.Collections.Generic.KeyValuePair<VCardKey, string> ParseLine(string line)
        {
            string value;
            VCardKey key;

            ParseLine(line, out key, out value);

            return new System.Collections.Generic.KeyValuePair<VCardKey, string>(key, value);
        }

        private void ParseLine(string line, out VCardKey key, out string value)
        {
            // The lazy key stops at the first colon, and the whitespace around the colon is
            // dropped. For example, "TEL;WORK;VOICE: 123" gives the key "TEL;WORK;VOICE" and the
            // value "123".
            var regexPattern = $@"\s*(?'key'.+?)\s*{':'}\s*(?'value'.*)\s*";

            var regex = new Regex(regexPattern);

            var result = regex.Match(line);

            if (!result.Success)
            {
                throw MalformedVCardException.MissingColon;
            }

            var keyString = result.Groups["key"].Value;
            // A key made only of whitespace, as in " :x", passes the regex but is rejected here.
            if (string.IsNullOrWhiteSpace(keyString))
            {
                throw MalformedVCardException.MissingFieldName;
            }

            key = VCardKey.ValueOf(keyString);
            value = result.Groups["value"].Value;
        }
    }
}
