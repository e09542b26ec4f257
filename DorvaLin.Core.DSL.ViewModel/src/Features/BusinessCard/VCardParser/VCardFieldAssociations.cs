/*
 * Maps a vCard property, given as a VCardKey, to the array of target field names its values are
 * meant to fill. GetCorrespondingFields passes the key's original text to ParseVCardLine, which
 * separates the property name from a flat list of parameters. It then rejoins them with semicolons
 * and picks the longest table key that the rejoined text begins with at a parameter boundary. The
 * arrays it returns come straight from the shared static table.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LorleRix.DomainEntity;

    internal static class VCardFieldAssociations
    {
        /// <summary>
        /// Keys are a property name followed by parameters in exactly the order ParseVCardLine
        /// yields them, because matching is by prefix: "TEL;CELL;VOICE" has an entry, but text that
        /// parses to "TEL;VOICE;CELL" matches none of the TEL keys and gets an empty result.
        /// </summary>
        private static readonly Dictionary<string, FieldName[]> LookupTable = new Dictionary<string, FieldName[]>
        {
            { "N", new[] { (FieldName)"NAME", (FieldName)"CHRISTIANNAME", (FieldName)"", (FieldName)"TITLE", (FieldName)"" } },
            { "BDAY", new[] { (FieldName)"BIRTHDAY" } },
            { "ORG", new[] { (FieldName)"COMPNAME", (FieldName)"DEPARTMENT" } },
            { "ROLE", new[] { (FieldName)"FUNCTION" } },
            { "ADR;WORK", new[] { (FieldName)"POBOXZIP1", (FieldName)"", (FieldName)"STREET1", (FieldName)"TOWN1", (FieldName)"GWSTATE1", (FieldName)"ZIP1", (FieldName)"COUNTRY1" } },
            { "ADR;POSTAL", new[] { (FieldName)"POBOXZIP2", (FieldName)"", (FieldName)"STREET2", (FieldName)"TOWN2", (FieldName)"GWSTATE2", (FieldName)"ZIP2", (FieldName)"COUNTRY2" } },
            { "ADR;HOME", new[] { (FieldName)"POBOXZIP3", (FieldName)"", (FieldName)"STREET3", (FieldName)"TOWN3", (FieldName)"GWSTATE3", (FieldName)"ZIP3", (FieldName)"COUNTRY3" } },
            { "TEL;PAGER;VOICE", new[] { (FieldName)"PHONEFIELDSTR1" } },
            { "TEL;CELL;VOICE", new[] { (FieldName)"PHONEFIELDSTR2" } },
            { "TEL;CELL", new[] { (FieldName)"PHONEFIELDSTR3" } },
            { "TEL;PREF;WORK;VOICE", new[] { (FieldName)"PHONEFIELDSTR4" } },
            { "TEL;PREF;WORK", new[] { (FieldName)"PHONEFIELDSTR9" } },
            { "TEL;FAX;WORK", new[] { (FieldName)"FAXFIELDSTR1" } },
            { "TEL;FAX;HOME", new[] { (FieldName)"FAXFIELDSTR4" } },
            { "TEL;WORK", new[] { (FieldName)"PHONEFIELDSTR5" } },
            { "TEL;ISDN", new[] { (FieldName)"PHONEFIELDSTR6" } },
            { "TEL;HOME", new[] { (FieldName)"PHONEFIELDSTR7", (FieldName)"PHONEFIELDSTR8" } },
            { "TEL;PREF", new[] { (FieldName)"PHONEFIELDSTR10" } },
            { "TEL;FAX", new[] { (FieldName)"FAXFIELDSTR2", (FieldName)"FAXFIELDSTR3", (FieldName)"FAXFIELDSTR5" } },
            { "EMAIL;WORK", new[] { (FieldName)"MAILFIELDSTR1" } },
            { "EMAIL;HOME", new[] { (FieldName)"MAILFIELDSTR3" } },
            { "EMAIL;INTERNET", new[] { (FieldName)"MAILFIELDSTR2", (FieldName)"MAILFIELDSTR4", (FieldName)"MAILFIELDSTR5" } },
            { "URL;WORK", new[] { (FieldName)"WWWFIELDSTR1" } },
            { "URL;LINK2", new[] { (FieldName)"WWWFIELDSTR2" } },
            { "URL;LINK3", new[] { (FieldName)"WWWFIELDSTR3" } },
            { "URL;LINK4", new[] { (FieldName)"WWWFIELDSTR4" } },
            { "URL;HOME", new[] { (FieldName)"WWWFIELDSTR5" } },
            { "NOTE", new[] { (FieldName)"NOTES2" } },
            { "CATEGORY", new[] { (FieldName)"CATEGORY" } },
            { "KEYWORD", new[] { (FieldName)"NOTES" } },
        };

        public static FieldName[] GetCorrespondingFields(VCardKey vCardKey)
        {
            var result = ParseVCardLine(vCardKey.OriginalFieldName);
            if (result == null)
            {
                // Reached when the original field name is null or empty.
                return Array.Empty<FieldName>();
            }
            // With no parameters this leaves a trailing semicolon, so "NOTE" becomes "NOTE;",
            // which the boundary test below still accepts.
            var vCardLine = result.Value.line + ";" + string.Join(";", result.Value.parameters);
            // Sorting keys by length makes LastOrDefault return the longest match, and requiring a
            // semicolon or the end after the prefix keeps "TEL;PREF" from matching
            // "TEL;PREFERRED". Example: "TEL;TYPE=CELL,VOICE" parses to "TEL;CELL;VOICE", which
            // both "TEL;CELL" and "TEL;CELL;VOICE" prefix, so the longer key wins and gives
            // PHONEFIELDSTR2. The prefix test ignores case.
            var lookupString = LookupTable.Keys.OrderBy(item => item.Length).LastOrDefault(item => vCardLine.StartsWith(item, StringComparison.OrdinalIgnoreCase) && (vCardLine.Length == item.Length || vCardLine[item.Length] == ';'));
            if (lookupString != null)
            {
                return LookupTable[lookupString];
            }
            return new FieldName[0];
        }

        /// <summary>
        /// Splits the raw text on semicolons into the property name and a parameter list. Bare
        /// parameters are kept as they are, the value of a parameter named "type" (in any case) is
        /// split on commas into separate entries, and other name=value parameters are dropped.
        /// Example: "ADR;TYPE=WORK;CHARSET=UTF-8" gives ("ADR", ["WORK"]).
        /// </summary>
        private static (string line, IReadOnlyList<string> parameters)? ParseVCardLine(string originalVCardLine)
        {
            if (string.IsNullOrEmpty(originalVCardLine))
            {
                return null;
            }

            var parts = originalVCardLine.Split(';');
            if (parts.Length == 1)
            {
                return (originalVCardLine, Array.Empty<string>());
            }

            var line = parts[0];
            var parameters = parts.Skip(1);
            var parsedParameters = new List<string>();
            foreach (var parameter in parameters)
            {
                var keyValuePair = parameter.Split('=');
                // A parameter with more than one "=" splits into three or more parts, matches
                // neither case and is not added.
                switch (keyValuePair.Length)
                {
                    case 1:
                        parsedParameters.Add(keyValuePair[0]);
                        break;

                    case 2:
                        if (keyValuePair[0].Equals("type", StringComparison.OrdinalIgnoreCase))
                        {
                            parsedParameters.AddRange(keyValuePair[1].Split(','));
                        }
                        break;
                }
            }

            return (line, parsedParameters);
        }
    }
}
