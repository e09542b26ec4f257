/*
 * Turns vCard text into a VCard of mapped address fields plus optional profile and business-card
 * images. ParseVCardFromString passes the text to the injected preprocessor and then consumes
 * lines from the resulting VCardLines in a fixed order. Version, photo and business-card image are
 * popped first. The remaining lines are mapped through VCardFieldAssociations into typed values.
 * The extension properties keyed in _smartVitaWorldFieldTitles and the country-code property are
 * popped afterwards. Each popped line is removed from the shared VCardLines, so no property is
 * consumed twice, and field types come from the ADDRESS object type definition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
	public class VCardParser : IVCardParser
	{
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IVCardPreprocessor _preprocessor;
		private readonly IServerFieldNameProvider _serverFieldNameProvider;
		/// <summary>
		/// Maps each extension property name to the heading written above its value in NOTES2; its
		/// key set also decides which properties GetSmartVitaWorldFields pops.
		/// </summary>
		private readonly Dictionary<string, string> _smartVitaWorldFieldTitles;

		/// <summary>
		/// Maps an address subtype parameter to the suffix appended to COUNTRY, so a country code
		/// tagged HOME lands in COUNTRY3.
		/// </summary>
		private readonly Dictionary<string, string> _addressSubtypeIndexes = new Dictionary<string, string>
		{
			{"WORK", "1"},
			{"POSTAL", "2"},
			{"HOME", "3"}
		};

		public VCardParser(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IVCardPreprocessor preprocessor, IServerFieldNameProvider serverFieldNameProvider)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_preprocessor = preprocessor;
			_serverFieldNameProvider = serverFieldNameProvider;
			// The branch title is read from the repository here, once, so the ADDRESS definition
			// and its branch field must resolve when the parser is constructed; the other two
			// titles are resource strings.
			_smartVitaWorldFieldTitles = new Dictionary<string, string>
			{
				{V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR, BranchDatabaseFieldTitle},
				{V_CARD_PROPERTY_SMART_VITA_WORLD_LOOKINGFOR, DorvaLin.Core.Base.Resource.Strings.Strings.SmartVitaWorldLookingForFieldTitle},
				{V_CARD_PROPERTY_SMART_VITA_WORLD_OFFER, DorvaLin.Core.Base.Resource.Strings.Strings.SmartVitaWorldOfferFieldTitle}
			};
		}

		/// <summary>
		/// Display values of the branch selection list, resolved from the repository again on every
		/// read.
		/// </summary>
		private IEnumerable<string> GwBranchPossibleValues => _objectTypeDefinitionRepository.ResolveByObjectTypeName((ObjectTypeName)"ADDRESS").Fields[BranchDatabaseFieldName].PossibleValues.Select(x => x.GetDisplayValue<string>());

		private string BranchDatabaseFieldTitle => _objectTypeDefinitionRepository.ResolveByObjectTypeName((ObjectTypeName)"ADDRESS").Fields[BranchDatabaseFieldName].DisplayName;

		private string BranchDatabaseFieldName => _serverFieldNameProvider.BranchDatabaseFieldName;

		public VCard ParseVCardFromString(string vCardStringRepresentation)
		{
			VCardLines lines = _preprocessor.Preprocess(vCardStringRepresentation);

			// Version, photo and business-card image are popped before ExtractCommonFields runs,
			// so those lines are not mapped again as ordinary fields; the extension step runs
			// after it because it builds on whatever NOTES2 value the common mapping produced.
			string version = GetVersion(lines);
			AddressImage profileImage = GetProfileImage(lines, version);
			AddressImage businessCardImage = GetBusinessCardImage(lines, version);
			Dictionary<FieldName, object> dataObjectFields = ExtractCommonFields(lines);
			ExtendWithSmartVitaWorldFields(lines, dataObjectFields);
			ProcessCountryCode(lines, dataObjectFields);

			return new VCard
			{
				ProfileImage = profileImage,
				BusinessCardImage = businessCardImage,
				Fields = dataObjectFields
			};
		}

		/// <summary>
		/// A missing VERSION line or a blank value throws MalformedVCardException.MissingVersion
		/// and aborts the whole parse; the value is returned as written and later compared exactly
		/// with "4.0".
		/// </summary>
		private string GetVersion(VCardLines lines)
		{
			var versionLine = PopLineFromVCard(lines, V_CARD_VERSION_TOKEN);
			string version = versionLine?.Value;
			if (string.IsNullOrWhiteSpace(version))
			{
				throw MalformedVCardException.MissingVersion;
			}

			return version;
		}

		/// <summary>
		/// PHOTO is popped whatever the version; 4.0 reads the value as a data URI or a plain URI,
		/// while older versions decide from the VALUE and TYPE parameters. Without a PHOTO line the
		/// result is null.
		/// </summary>
		private AddressImage GetProfileImage(VCardLines parsedLines, string version)
		{
			var lineV4 = PopLineFromVCard(parsedLines, V_CARD_PROPERTY_PHOTO);
			if (lineV4 == null)
			{
				return null;
			}

			KeyValuePair<VCardKey, string> line = lineV4.Value;
			if (version == V_CARD_VERSION_V4)
			{
				return GetVCardImageForV4(line);
			}

			return GetVCardImageForOlderVersions(line);
		}

		/// <summary>
		/// In 4.0, any value not starting with DATA (case ignored) is kept as a URI; otherwise the
		/// value must match imageRegex or the result is null.
		/// </summary>
		private AddressImage GetVCardImageForV4(KeyValuePair<VCardKey, string> line)
		{
			if (!IsUriV4(line.Value))
			{
				return CreateAnImageV4(line);
			}

			return CreateUri(line);
		}

		/// <summary>
		/// Older versions treat the value as a URI only when VALUE=URI is given; otherwise
		/// CreateAnImage accepts only JPEG.
		/// </summary>
		private AddressImage GetVCardImageForOlderVersions(KeyValuePair<VCardKey, string> line)
		{
			if (!IsUri(line))
			{
				return CreateAnImage(line);
			}

			return CreateUri(line);
		}

		/// <summary>
		/// The business-card line is popped even for versions other than 4.0, so it never reaches
		/// ExtractCommonFields; only 4.0 values are decoded, through the same data-URI pattern as
		/// PHOTO.
		/// </summary>
		private AddressImage GetBusinessCardImage(VCardLines parsedLines, string version)
		{
			var lineV4 = PopLineFromVCard(parsedLines, V_CARD_PROPERTY_BUSINESSCARD_IMAGE);
			if (lineV4 == null || version != V_CARD_VERSION_V4)
			{
				return null;
			}

			return CreateAnImageV4(lineV4.Value);
		}

		private static bool IsUri(KeyValuePair<VCardKey, string> line)
		{
			string valueAttribute;
			return line.Key.Parameters.TryGetValue("VALUE", out valueAttribute) && valueAttribute.Equals("URI", StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsUriV4(string value)
		{
			return !value.StartsWith(V_CARD_PROPERTY_DATA, StringComparison.OrdinalIgnoreCase);
		}

		private AddressImage CreateUri(KeyValuePair<VCardKey, string> line)
		{
			// The value is stored as is; the MIME type comes from a MEDIATYPE parameter and is
			// null when that parameter is absent.
			return new AddressImage(line.Value, VCardImageType.Uri, TryToGetUriMimeTypeFromKey(line.Key));
		}

		private string TryToGetUriMimeTypeFromKey(VCardKey key)
		{
			string mediatypeParameter;
			key.Parameters.TryGetValue(V_CARD_PROPERTY_MEDIATYPE, out mediatypeParameter);
			return mediatypeParameter;
		}

		private static AddressImage CreateAnImage(KeyValuePair<VCardKey, string> line)
		{
			IDictionary<string, string> parameters = line.Key.Parameters;
			string typeValue;
			// && binds tighter than ||, so this accepts either TYPE=JPEG (value compared with
			// exact case) or a bare JPEG parameter, e.g. PHOTO;ENCODING=b;TYPE=JPEG. Any other
			// image type yields null, and the base64 text is passed on undecoded.
			if (parameters.TryGetValue("TYPE", out typeValue) && typeValue == "JPEG" ||
					parameters.ContainsKey("JPEG"))
			{
				return new AddressImage(line.Value, VCardImageType.Base64, "image/jpeg");
			}

			return null;
		}

		/// <summary>
		/// Splits a data URI: for "data:image/png;base64,AAAA" the groups are type "image/png",
		/// encoding "base64" and content "AAAA". The encoding group is not read; the result is
		/// always marked Base64.
		/// </summary>
		private static readonly Regex imageRegex = new Regex(@"^data:(?'type'.+?);(?'encoding'.+),(?'content'.+)$");

		private AddressImage CreateAnImageV4(KeyValuePair<VCardKey, string> line)
		{
			Match match = imageRegex.Match(line.Value);
			if (!match.Success)
			{
				return null;
			}

			string content = match.Groups["content"].Value;
			string contentType = match.Groups["type"].Value;

			return new AddressImage(content, VCardImageType.Base64, contentType);
		}

		private Dictionary<FieldName, object> ExtractCommonFields(VCardLines parsedLines)
		{
			Dictionary<FieldName, object> fieldsDictionary = new Dictionary<FieldName, object>();
			// Runs only over lines not yet popped; when two lines map to the same database field,
			// the later one overwrites the earlier.
			foreach (var line in parsedLines)
			{
				FillFields(line, fieldsDictionary);
			}

			return fieldsDictionary;
		}

		private void FillFields(KeyValuePair<VCardKey, string> line, Dictionary<FieldName, object> dataObject)
		{
			VCardKey lineKey = line.Key;
			string propertyValue = line.Value;
			if (!VCardFieldAssociations.ContainsVCardField(lineKey))
			{
				return;
			}

			string[] values;
			// NOTE and KEYWORD values are kept whole because their text may contain ';', while
			// other structured values are split into positional components.
			if (lineKey.IsKey(V_CARD_PROPERTY_NOTE) || lineKey.IsKey(V_CARD_PROPERTY_KEYWORD))
			{
				values = new[] { propertyValue };
			}
			else
			{
				values = propertyValue.Split(V_CARD_SERIES_SEPARATOR_TOKEN);
			}

			FieldName[] databaseFieldNames = VCardFieldAssociations.GetCorrespondingFields(lineKey);
			// Components pair with the associated database fields by position, up to the shorter
			// count; e.g. "Doe;John;;;" against two fields fills only those two, and empty
			// components are dropped later in FillFieldsDictionaryFieldsByType.
			for (int i = 0; i < Math.Min(databaseFieldNames.Count(), values.Length); i++)
			{
				try
				{
					FillFieldsDictionaryFieldsByType(dataObject, databaseFieldNames[i], values[i].Trim());
				}
				catch (FormatException ex)
				{
					LogManager.Get<VCardParser>().Warn("Cannot convert value to type", ex);
				}
			}
		}

		/// <summary>
		/// Writes nothing for an empty field name or value, when the ADDRESS definition cannot be
		/// found, or when it has no such field; the definition is looked up again for every single
		/// value.
		/// </summary>
		private void FillFieldsDictionaryFieldsByType(Dictionary<FieldName, object> dataObjectFields, string dataBaseFieldName, string vCardFieldValue)
		{
			if (dataBaseFieldName == string.Empty || vCardFieldValue == string.Empty)
			{
				return;
			}

			IObjectTypeDefinition type;
			if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out type))
			{
				return;
			}

			if (!type.Fields.ContainsKey(dataBaseFieldName))
			{
				return;
			}

			// Decimal and Double parse with the invariant culture, so "12.5" reads the same on
			// every device; types not listed fall to default and are not stored.
			switch (type.Fields[dataBaseFieldName].FieldType)
			{
				case FieldType.Boolean:
					dataObjectFields[dataBaseFieldName] = Convert.ToBoolean(vCardFieldValue);
					break;

				case FieldType.Bytes:
					dataObjectFields[dataBaseFieldName] = Convert.ToByte(vCardFieldValue);
					break;

				case FieldType.DateTime:
					dataObjectFields[dataBaseFieldName] = ExtractDateTime(vCardFieldValue);
					break;

				case FieldType.Decimal:
				case FieldType.Currency:
					dataObjectFields[dataBaseFieldName] = Convert.ToDecimal(vCardFieldValue, NumberFormatInfo.InvariantInfo);
					break;

				case FieldType.Double:
					dataObjectFields[dataBaseFieldName] = Convert.ToDouble(vCardFieldValue, NumberFormatInfo.InvariantInfo);
					break;

				case FieldType.Integer:
					dataObjectFields[dataBaseFieldName] = Convert.ToInt32(vCardFieldValue);
					break;

				case FieldType.Long:
					dataObjectFields[dataBaseFieldName] = Convert.ToInt64(vCardFieldValue);
					break;

				case FieldType.Suggestions:
				case FieldType.String:
				case FieldType.Text:
					dataObjectFields[dataBaseFieldName] = Convert.ToString(vCardFieldValue);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Tries the basic form first, then the extended one, so "19800131" and "1980-01-31" both
		/// give 31 January 1980. If neither matches, TryParseExact leaves default(DateTime), which
		/// is returned without raising an error.
		/// </summary>
		private static DateTime ExtractDateTime(string vCardFieldValue)
		{
			DateTime convertedValue;
			if (!DateTime.TryParseExact(vCardFieldValue, "yyyyMMdd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out convertedValue))
			{
				DateTime.TryParseExact(vCardFieldValue, "yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out convertedValue);
			}

			return convertedValue;
		}

		/// <summary>
		/// The sector is offered to the branch list first and, if it matched, is not repeated in
		/// the notes. Empty or missing properties are then dropped, and with nothing left NOTES2 is
		/// not touched.
		/// </summary>
		private void ExtendWithSmartVitaWorldFields(VCardLines lines, IDictionary<FieldName, object> dataObjectFields)
		{
			var smartVitaWorldFields = GetSmartVitaWorldFields(lines);
			TryAddSectorToBranchField(smartVitaWorldFields, dataObjectFields);

			smartVitaWorldFields = smartVitaWorldFields.Where(field => !string.IsNullOrEmpty(field.Value))
				.ToDictionary(pair => pair.Key, pair => pair.Value);
			if (!smartVitaWorldFields.Any())
			{
				return;
			}

			ExtendNotesWithVitaFields(dataObjectFields, smartVitaWorldFields);
		}

		/// <summary>
		/// The new NOTES2 is the section title, then one tagged block per property, then the
		/// previous notes, joined with \n and trimmed; a missing previous value joins as empty
		/// text.
		/// </summary>
		private void ExtendNotesWithVitaFields(IDictionary<FieldName, object> dataObjectFields, Dictionary<string, string> smartVitaWorldFields)
		{
			object noteFieldValue;
			dataObjectFields.TryGetValue(DATABASE_FIELD_NAME_NOTES2, out noteFieldValue);

			string notesFieldValue = string.Join(NEW_LINE,
				DorvaLin.Core.Base.Resource.Strings.Strings.SmartVitaWorldSectionTitle,
				AddSmartVitaWorldFields(smartVitaWorldFields),
				noteFieldValue);

			dataObjectFields[DATABASE_FIELD_NAME_NOTES2] = notesFieldValue.Trim();
		}

		/// <summary>
		/// Pops every property keyed in _smartVitaWorldFieldTitles and maps absent ones to null, so
		/// the result holds every key and TryAddSectorToBranchField can index the sector key
		/// directly.
		/// </summary>
		private Dictionary<string, string> GetSmartVitaWorldFields(VCardLines lines)
		{
			return _smartVitaWorldFieldTitles.ToDictionary(field => field.Key,
				field =>
				{
					var line = PopLineFromVCard(lines, field.Key);
					return line?.Value;
				});
		}

		private string AddSmartVitaWorldFields(Dictionary<string, string> smartVitaWorldFields)
		{
			return string.Join(NEW_LINE, smartVitaWorldFields.Select(field => GetSmartVitaWorldTag(field.Key, field.Value)));
		}

		private void TryAddSectorToBranchField(IDictionary<string, string> smartVitaWorldFields, IDictionary<FieldName, object> dataObjectFields)
		{
			// The branch field is set only when the sector equals one of its display values
			// exactly; the entry is then removed from the caller's dictionary.
			string value = smartVitaWorldFields[V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR];
			if (!GwBranchPossibleValues.Contains(value))
			{
				// Branch Field is a selection list, so possible values must be matched in order to set the field in the GW data object it won't suffice to just overwrite the field value
			   return;
			}

			dataObjectFields[BranchDatabaseFieldName] = value;
			smartVitaWorldFields.Remove(V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR);
		}

		private string GetSmartVitaWorldTag(string key, string value)
		{
			string name = _smartVitaWorldFieldTitles[key];
			// Formats one property as "Title:\nvalue\n"; an empty value gives empty text.
			return !string.IsNullOrEmpty(value) ? name + ":\n" + value + "\n" : string.Empty;
		}

		private void ProcessCountryCode(VCardLines lines, IDictionary<FieldName, object> dataObjectFields)
		{
			var countryLine = PopLineFromVCard(lines, V_CARD_PROPERTY_ADDRESS_COUNTRY_CODE);
			if (countryLine == null)
			{
				return;
			}

			// Picks the first of WORK, POSTAL and HOME present among the line's parameters, in the
			// dictionary's enumeration order; without any of them the country code is discarded.
			string subtypeNumber = _addressSubtypeIndexes.Where(k => countryLine.Value.Key.Parameters.ContainsKey(k.Key)).Select(k => k.Value).FirstOrDefault();
			if (string.IsNullOrEmpty(subtypeNumber))
			{
				return;
			}

			string countryCodeValue = countryLine.Value.Value;
			FieldName fieldName = string.Concat(DATABASE_FIELD_NAME_COUNTRY, subtypeNumber);

			dataObjectFields[fieldName] = countryCodeValue;
		}

		/// <summary>
		/// Returns the line for a property and removes it from lines, so the property can be read
		/// only once; returns null when it is absent.
		/// </summary>
		private static KeyValuePair<VCardKey, string>? PopLineFromVCard(VCardLines lines, string property)
		{
			KeyValuePair<VCardKey, string> line;
			if (!lines.TryGetLine(property, out line))
			{
				return null;
			}

			lines.Remove(line.Key);

			return line;
		}

		private const string V_CARD_VERSION_TOKEN = "VERSION";
		private const char V_CARD_SERIES_SEPARATOR_TOKEN = ';';
		/// <summary>
		/// Public because VCardPreprocessor builds its key/value line pattern from it.
		/// </summary>
		public const char VCardAssignmentToken = ':';
		private const string V_CARD_PROPERTY_PHOTO = "PHOTO";
		private const string V_CARD_PROPERTY_BUSINESSCARD_IMAGE = "X-ZALDETOR-BUSINESSCARDIMG";
		private const string V_CARD_PROPERTY_DATA = "DATA";
		private const string V_CARD_PROPERTY_MEDIATYPE = "MEDIATYPE";
		private const string V_CARD_VERSION_V4 = "4.0";
		private const string V_CARD_PROPERTY_NOTE = "NOTE";
		private const string V_CARD_PROPERTY_KEYWORD = "KEYWORD";
		private const string V_CARD_PROPERTY_SMART_VITA_WORLD_LOOKINGFOR = "X-ZALDETOR-LOOKINGFOR";
		private const string V_CARD_PROPERTY_SMART_VITA_WORLD_OFFER = "X-ZALDETOR-OFFER";
		private const string V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR = "X-ZALDETOR-SECTOR";
		private const string V_CARD_PROPERTY_ADDRESS_COUNTRY_CODE = "X-ZALDETOR-COUNTRYCODE";
		private const string DATABASE_FIELD_NAME_NOTES2 = "NOTES2";
		private const string DATABASE_FIELD_NAME_COUNTRY = "COUNTRY";
		private const string NEW_LINE = "\n";
	}
}
