/*
 * Normalises raw vCard text into a VCardLines keyed by parsed property key. Preprocess strips
 * quoted-printable soft line breaks and takes the text between BEGIN:VCARD and END:VCARD. It then
 * unfolds continuation lines, splits on line breaks and parses each non-blank line into a key and
 * a value with ParseLine. A missing outline, a missing colon or a blank key throws a
 * MalformedVCardException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public sealed class VCardPreprocessor : IVCardPreprocessor
    {
        private const string V_CARD_BEGIN_TOKEN = "BEGIN:VCARD";
        private const string V_CARD_END_TOKEN = "END:VCARD";

        public VCardLines Preprocess(string vcardString)
        {
            var standardisedVcardString = RemoveTransferEncodedManualLineBreaks(vcardString);
            Match match = vCardRegex.Match(standardisedVcardString);
            if (!match.Success)
            {
                throw MalformedVCardException.MissingFileOutline;
            }

            // Lines folded as CRLF plus a space or tab are joined before splitting; ToDictionary
            // throws ArgumentException when two lines give equal keys.
            Dictionary<VCardKey, string> vcardLines = match.Groups["content"].Value
                .Replace("\r\n ", string.Empty)
                .Replace("\r\n\t", string.Empty)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => !string.IsNullOrWhiteSpace(line)).ToList().Select(ParseLine)
                .ToDictionary(keyvalue => keyvalue.Key, keyvalue => keyvalue.Value);

            return new VCardLines(vcardLines);
        }

        private string RemoveTransferEncodedManualLineBreaks(string vcardString)
        {
            // Removes each encoded CR LF sequence "=0D=0A=" together with any line breaks that
            // follow it.
            return Regex.Replace(vcardString, @"=0D=0A=(\n|\r\n|\r\n\t)*", string.Empty);
        }

        private KeyValuePair<VCardKey, string> ParseLine(string line)
        {
            VCardKey key;
            string value;
            ParseLine(line, out key, out value);
            return new KeyValuePair<VCardKey, string>(key, value);
        }

        private void ParseLine(string line, out VCardKey key, out string value)
        {
            // The key runs lazily up to the first colon, so values such as URLs keep their own
            // colons, and whitespace before the key and around the colon is dropped: "
            // TEL;TYPE=WORK : 123" gives key "TEL;TYPE=WORK" and value "123".
            var regex = new Regex(string.Format(@"\s*(?'key'.+?)\s*{0}\s*(?'value'.*)\s*", VCardParser.VCardAssignmentToken));
            var match = regex.Match(line);
            if (!match.Success)
            {
                throw MalformedVCardException.MissingColon;
            }

            var fieldName = match.Groups["key"].Value;
            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw MalformedVCardException.MissingFieldName;
            }

            key = VCardKey.ValueOf(fieldName);

            value = match.Groups["value"].Value;
        }

        /// <summary>
        /// Greedy and Singleline, so the content spans line breaks from the first BEGIN:VCARD to
        /// the last END:VCARD.
        /// </summary>
        private static readonly Regex vCardRegex = new Regex("BEGIN:VCARD(?'content'.+)END:VCARD", RegexOptions.Singleline);
    }
}
