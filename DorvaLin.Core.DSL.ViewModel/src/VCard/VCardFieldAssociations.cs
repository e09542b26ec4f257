/*
 * Maps vCard field names, type parameters included, to the FieldName slots that receive their
 * values; a quick prefix check tests whether any mapping applies, and a stricter lookup picks the
 * most specific key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
	internal static class VCardFieldAssociations
	{
		/// <summary>
		/// Keys list type parameters in a fixed order and are matched as prefixes of the whole
		/// original field name; one key may feed several FieldName slots.
		/// </summary>
		private static readonly Dictionary<string, FieldName[]> s_LookupTable = new Dictionary<string, FieldName[]>
		{
			{"N", new FieldName[] {"NAME", "CHRISTIANNAME", "", "ADDRESSTERM", "TITLE"}},
			{"BDAY", new FieldName[] {"BIRTHDAY"}},
			{"ORG", new FieldName[] {"COMPNAME", "DEPARTMENT"}},
			{"ROLE", new FieldName[] {"FUNCTION"}},
			{"ADR;WORK", new FieldName[] {"POBOXZIP1", "", "STREET1", "TOWN1", "GWSTATE1", "ZIP1", "COUNTRY1"}},
			{"ADR;POSTAL", new FieldName[] {"POBOXZIP2", "", "STREET2", "TOWN2", "GWSTATE2", "ZIP2", "COUNTRY2"}},
			{"ADR;HOME", new FieldName[] {"POBOXZIP3", "", "STREET3", "TOWN3", "GWSTATE3", "ZIP3", "COUNTRY3"}},
			{"TEL;PAGER;VOICE", new FieldName[] {"PhoneFieldStr1"}},
			{"TEL;CELL;VOICE", new FieldName[] {"PhoneFieldStr2"}},
			{"TEL;CELL", new FieldName[] { "PhoneFieldStr3" }},
			{"TEL;PREF;WORK;VOICE", new FieldName[] {"PhoneFieldStr4"}},
			{"TEL;PREF;WORK", new FieldName[] {"PhoneFieldStr9"}},
			{"TEL;FAX;WORK", new FieldName[] {"FAXFIELDSTR1"}},
			{"TEL;FAX;HOME", new FieldName[] {"FAXFIELDSTR4"}},
			{"TEL;WORK", new FieldName[] {"PhoneFieldStr5"}},
			{"TEL;ISDN", new FieldName[] {"PhoneFieldStr6"}},
			{"TEL;HOME", new FieldName[] {"PhoneFieldStr7", "PhoneFieldStr8"}},
			{"TEL;PREF", new FieldName[] {"PhoneFieldStr10"}},
			{"TEL;FAX", new FieldName[] {"FAXFIELDSTR2", "FAXFIELDSTR3", "FAXFIELDSTR5"}},
			{"EMAIL;WORK", new FieldName[] {"MAILFIELDSTR1"}},
			{"EMAIL;HOME", new FieldName[] {"MAILFIELDSTR3"}},
			{"EMAIL;INTERNET", new FieldName[] {"MAILFIELDSTR2", "MAILFIELDSTR4", "MAILFIELDSTR5"}},
			{"URL;WORK", new FieldName[] {"WWWFIELDSTR1"}},
			{"URL;LINK2", new FieldName[] {"WWWFIELDSTR2"}},
			{"URL;LINK3", new FieldName[] {"WWWFIELDSTR3"}},
			{"URL;LINK4", new FieldName[] {"WWWFIELDSTR4"}},
			{"URL;HOME", new FieldName[] {"WWWFIELDSTR5"}},
			{"NOTE", new FieldName[] {"NOTES2"}},
			{"CATEGORY", new FieldName[] {"CATEGORY"}},
			{"KEYWORD", new FieldName[] {"NOTES"}}
		};

		public static bool ContainsVCardField(VCardKey vCardKey)
		{
			// Looser than GetCorrespondingFields: a bare prefix counts, so "TEL;CELLX" passes here
			// but finds no key there and yields an empty array.
			return s_LookupTable.Keys.Any(key => vCardKey.OriginalFieldName.StartsWith(key, StringComparison.OrdinalIgnoreCase));
		}

		public static FieldName[] GetCorrespondingFields(VCardKey vCardKey)
		{
			// Sorting by length and taking the last hit picks the longest key that ends at the
			// name's end or at a ';'; e.g. "TEL;CELL;VOICE;X" matches "TEL;CELL" and
			// "TEL;CELL;VOICE" and resolves to PhoneFieldStr2, while "TEL;PREF;VOICE;WORK" only
			// matches "TEL;PREF".
			string key = s_LookupTable.Keys
				.OrderBy(item => item.Length)
				.LastOrDefault(item => vCardKey.OriginalFieldName.StartsWith(item, StringComparison.OrdinalIgnoreCase) && (vCardKey.OriginalFieldName.Length == item.Length || vCardKey.OriginalFieldName[item.Length] == ';'));

			return key != null
				? s_LookupTable[key]
				: new FieldName[0];
		}
	}
}
