/*
 * Turns vCard text into a BusinessCardDataObject holding an optional profile image, an optional
 * business card image and a dictionary of field values for the Address object type. The
 * preprocessor splits the text into keyed lines, and PopLineFromVCard takes single properties out
 * of that shared collection. Order matters: VERSION, PHOTO and the business card image are removed
 * first, so the common mapping pass never sees them. The custom X- properties and the country code
 * are then removed and merged into notes, Branch and the COUNTRY fields. A missing or blank
 * VERSION aborts the whole parse with MalformedVCardException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    public class VCardParser : IVCardParser
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IVCardPreprocessor _preprocessor;
        private readonly IStorageItemRepository _storageItemRepository;

        /// <summary>
        /// Display values of the Address Branch field's possible values, looked up again on every
        /// access; empty when the Address definition is unavailable.
        /// </summary>
        private IEnumerable<string> GwBranchPossibleValues
        {
            get
            {
                if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var objectTypeDefinition))
                {
                    return Enumerable.Empty<string>();
                }
                return
                    objectTypeDefinition.Fields[FieldNames.Address.Branch].PossibleValues.Select(x => x.GetDisplayValue<string>());
            }
        }

        /// <summary>
        /// Read only once, in the constructor, so the sector title written into notes is fixed when
        /// the parser is built; empty when the Address definition is unavailable.
        /// </summary>
        private string BranchDatabaseFieldTitle
        {
            get
            {
                if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out var objectTypeDefinition))
                {
                    return string.Empty;
                }
                return objectTypeDefinition.Fields[FieldNames.Address.Branch].DisplayName;
            }
        }

        private static readonly ILogger Logger = LogManager.Get<VCardParser>();

        private const string V_CARD_VERSION_TOKEN = "VERSION";
        private const char V_CARD_SERIES_SEPARATOR_TOKEN = ';';

        public const char VCardAssignmentToken = ':';

        private const string V_CARD_PROPERTY_PHOTO = "PHOTO";
        private const string V_CARD_PROPERTY_BUSINESSCARD_IMAGE = "X-ZALDETOR-BUSINESSCARDIMG";

        private const string V_CARD_PROPERTY_DATA = "DATA";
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

        /// <summary>
        /// Maps an address parameter to the suffix appended to COUNTRY, so a WORK country code
        /// lands in COUNTRY1 and a HOME one in COUNTRY3.
        /// </summary>
        private readonly Dictionary<string, string> _addressSubtypeIndexes = new Dictionary<string, string> { { "WORK", "1" }, { "POSTAL", "2" }, { "HOME", "3" } };
        /// <summary>
        /// Keys are the three custom properties to pull out of the card; values are the titles
        /// written before each value in the notes section.
        /// </summary>
        private readonly Dictionary<string, string> _smartVitaWorldFieldTitles;

        public VCardParser(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IVCardPreprocessor preprocessor,
            IStorageItemRepository storageItemRepository
        )
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _preprocessor = preprocessor;
            _storageItemRepository = storageItemRepository;
            _smartVitaWorldFieldTitles = new Dictionary<string, string>
            {
                { V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR, BranchDatabaseFieldTitle },
                { V_CARD_PROPERTY_SMART_VITA_WORLD_LOOKINGFOR, DorvaLin.Core.Base.Resource.Strings.Strings.SmartVitaWorldLookingForFieldTitle },
                { V_CARD_PROPERTY_SMART_VITA_WORLD_OFFER, DorvaLin.Core.Base.Resource.Strings.Strings.SmartVitaWorldOfferFieldTitle }
            };
        }

        public async Task<BusinessCardDataObject> ParseVCardFromStringAsync(string vCardStringRepresentation)
        {
            // The version must be read before the images, because the photo decoding path depends
            // on it.
            var parsedLines = _preprocessor.Preprocess(vCardStringRepresentation);
            var version = GetVersion(parsedLines);

            var profileImageFile = await GetProfileImageFileAsync(parsedLines, version);
            var businessCardImageFile = await GetBusinessCardImageAsync(parsedLines, version);

            var retVal = new BusinessCardDataObject
            {
                ProfileImageFile = profileImageFile,
                BusinessCardImageFile = businessCardImageFile
            };

            var dataObjectFields = ExtractCommonFields(parsedLines);
            ExtendWithSmartVitaWorldFields(parsedLines, dataObjectFields);
            ProcessCountryCode(parsedLines, dataObjectFields);

            retVal.Fields = dataObjectFields;
            return retVal;
        }

        /// <summary>
        /// Removes the VERSION line and returns its raw value, such as "3.0" or "4.0".
        /// </summary>
        private string GetVersion(VCardLines lines)
        {
            var versionLine = PopLineFromVCard(lines, V_CARD_VERSION_TOKEN);
            var version = versionLine?.Value;

            if (string.IsNullOrWhiteSpace(version))
            {
                throw MalformedVCardException.MissingVersion;
            }

            return version;
        }

        /// <summary>
        /// There are two possible ways to encode a PHOTO:
        /// a) As a uri: PHOTO;VALUE=URI:...
        /// Uris are not interpreted, no image is created for them.
        /// 
        /// b) Encoded in the field as a binary encoded by a specific encoder: PHOTO;ENCODING=b;TYPE=JPEG:/9j/4AAQS...
        /// Since vCard 4.0, ENCODING=b is forbidden. Instead, photos in data: form are allowed directly 
        /// </summary>
        private async Task<ICrossPlatformFile> GetProfileImageFileAsync(VCardLines parsedLines, string version)
        {
            var line = PopLineFromVCard(parsedLines, V_CARD_PROPERTY_PHOTO);
            if (line == null)
            {
                return null;
            }
            // The comparison is an exact string match, so only "4.0" takes the data-URI path;
            // "2.1" or "3.0" use the parameter-based path.
            if (version == V_CARD_VERSION_V4)
            {
                // In 4.0 any value not starting with "data" counts as a URI and yields no image.
                return IsUriV4(line.Value.Value) ? null : await CreateImageFileFromLineV4Async(line.Value);
            }
            return IsUri(line.Value) ? null : await CreateImageFileFromLineAsync(line.Value);
        }

        private async Task<ICrossPlatformFile> GetBusinessCardImageAsync(VCardLines parsedLines, string version)
        {
            var line = PopLineFromVCard(parsedLines, V_CARD_PROPERTY_BUSINESSCARD_IMAGE);
            // The line is removed for every version, so it never reaches the common field pass,
            // but it is only decoded for 4.0 cards.
            if (line == null || version != V_CARD_VERSION_V4)
            {
                return null;
            }
            return await CreateImageFileFromLineV4Async(line.Value);
        }

        private static bool IsUri(KeyValuePair<VCardKey, string> line)
        {

            // True only when a VALUE parameter is present and equals URI in any letter case.
            return line.Key.Parameters.TryGetValue("VALUE", out var value) && value.Equals("URI", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsUriV4(string value)
        {
            return !value.StartsWith(V_CARD_PROPERTY_DATA, StringComparison.OrdinalIgnoreCase);
        }

        private async Task<ICrossPlatformFile> CreateImageFileFromLineAsync(KeyValuePair<VCardKey, string> line)
        {
            // Tests may differ, PHOTO/JPEG or PHOTO;TYPE=JPEG, so check both cases
            var parameters = line.Key.Parameters;
            // Accepts either TYPE=JPEG, with that exact case, or a bare JPEG parameter; a card
            // with TYPE=PNG returns null, so only JPEG photos are decoded on this path.
            if ((!parameters.TryGetValue("TYPE", out var type) || type != "JPEG") && !parameters.ContainsKey("JPEG"))
            {
                return null;
            }
            return await CreateImageFileFromBase64Async(line.Value, "image/jpeg");
        }

        private async Task<ICrossPlatformFile> CreateImageFileFromLineV4Async(KeyValuePair<VCardKey, string> line)
        {
            // For "data:image/png;base64,AAAA" the lazy type group stops at the first semicolon,
            // giving "image/png", and content is "AAAA"; the encoding group is not checked and the
            // content is always decoded as base64.
            var match = ImageRegex.Match(line.Value);
            if (!match.Success)
            {
                return null;
            }
            var content = match.Groups["content"].Value;
            var mimeType = match.Groups["type"].Value;
            return await CreateImageFileFromBase64Async(content, mimeType);
        }

        private async Task<ICrossPlatformFile> CreateImageFileFromBase64Async(string content, string mimeType)
        {
            // An unknown MIME type still produces a file, just named without an extension.
            var fileName = MimeTypes.TryGetExtensionForMimeType(mimeType, out var extension) ? "vcardimage." + extension : "vcardimage";
            var image = _storageItemRepository.GetTemporaryFile(fileName, new ContentType(mimeType, null));
            try
            {
                using (var imageStream = await image.GetWritableStreamAsync())
                {
                    // Decoding writes straight into the temporary file's stream, which is disposed
                    // before the existence check below.
                    await Base64StreamConverter.DecodeBase64ToStreamAsync(content, imageStream);
                }
            }
            catch (Exception e)
            {
                // Any failure while opening the stream or decoding is logged, and no image is
                // returned.
                Logger.Error("Failed copying encoded image from the VCard file.", e);
                return null;
            }
            // The file is returned only if it exists after writing.
            return await image.ExistsAsync() ? image : null;
        }

        /// <summary>
        /// Runs over whatever lines remain after the earlier pops; a later line that maps to the
        /// same field overwrites an earlier one.
        /// </summary>
        private Dictionary<FieldName, object> ExtractCommonFields(VCardLines parsedLines)
        {
            var commonFields = new Dictionary<FieldName, object>();
            foreach (var line in parsedLines)
            {
                FillFields(line,commonFields);
            }
            return commonFields;
        }

        private void FillFields(KeyValuePair<VCardKey, string> line, Dictionary<FieldName, object> dataObject)
        {
            var vCardField = line.Key;
            var vCardFieldValue = line.Value;

            // The associated database field names are used by position, pairing the first name
            // with the first value component.
            var correspondingFields = VCardFieldAssociations.GetCorrespondingFields(vCardField);
            if (!correspondingFields.Any())
            {
                return;
            }

            string[] vCardFieldValues;

            // Save a Note as is(even if there is a semicolon in it). Identify NOTE and KEYWORD in vCard
            if (vCardField.IsKey(V_CARD_PROPERTY_NOTE) || vCardField.IsKey(V_CARD_PROPERTY_KEYWORD))
            {
                vCardFieldValues = new[] { vCardFieldValue };
            }
            else
            {
                // For example, "ADR;WORK:;;Main St 1;Town;;12345;Land" splits into seven parts;
                // empty parts are dropped later, and surplus parts or surplus field names are
                // ignored by the loop bound.
                vCardFieldValues = vCardFieldValue.Split(V_CARD_SERIES_SEPARATOR_TOKEN);
            }

            for (var i = 0; i < Math.Min(correspondingFields.Count(), vCardFieldValues.Length); i++)
            {
                try
                {
                    // Values are trimmed before conversion, so " 42 " becomes 42 for an Integer
                    // field.
                    FillFieldsDictionaryFieldsByType(dataObject, correspondingFields[i], vCardFieldValues[i].Trim());
                }
                catch (FormatException e)
                {
                    Logger.Warn("Cannot convert value to type", e);
                }
            }
        }

        /// <summary>
        /// The field type always comes from the Address definition, whatever the vCard property
        /// was; names not defined there, empty names and empty values are skipped.
        /// </summary>
        private void FillFieldsDictionaryFieldsByType(Dictionary<FieldName, object> dataObjectFields,
            string dataBaseFieldName, string vCardFieldValue)
        {
            if (dataBaseFieldName == string.Empty || vCardFieldValue == string.Empty)
            {
                return;
            }
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address,
                    out var objectTypeDefinition))
            {
                return;
            }
            if (!objectTypeDefinition.Fields.ContainsKey(dataBaseFieldName))
            {
                return;
            }
            switch (objectTypeDefinition.Fields[dataBaseFieldName].FieldType)
            {
                case FieldType.Boolean:
                    dataObjectFields[dataBaseFieldName] = Convert.ToBoolean(vCardFieldValue);
                    break;
                case FieldType.Bytes:
                    // A Bytes field holds a single byte parsed from decimal text, such as "42"
                    // becoming 42.
                    dataObjectFields[dataBaseFieldName] = Convert.ToByte(vCardFieldValue);
                    break;
                case FieldType.DateTime:
                    dataObjectFields[dataBaseFieldName] = ExtractDateTime(vCardFieldValue);
                    break;
                case FieldType.Currency:
                case FieldType.Decimal:
                    // The invariant culture makes "1.5" parse as one and a half whatever the
                    // device locale is.
                    dataObjectFields[dataBaseFieldName] = Convert.ToDecimal(vCardFieldValue, System.Globalization.NumberFormatInfo.InvariantInfo);
                    break;
                case FieldType.Double:
                    dataObjectFields[dataBaseFieldName] = Convert.ToDouble(vCardFieldValue, System.Globalization.NumberFormatInfo.InvariantInfo);
                    break;
                case FieldType.Integer:
                    dataObjectFields[dataBaseFieldName] = Convert.ToInt32(vCardFieldValue);
                    break;
                case FieldType.Long:
                    dataObjectFields[dataBaseFieldName] = Convert.ToInt64(vCardFieldValue);
                    break;
                case FieldType.StringTreeSuggest:
                case FieldType.Text:
                case FieldType.String:
                    dataObjectFields[dataBaseFieldName] = Convert.ToString(vCardFieldValue);
                    break;
                // UserId fields, and any type not listed here, are never written.
                case FieldType.UserId:
                    break;
            }
        }

        /// <summary>
        /// Tries "19800131" first, then "1980-01-31"; if both fail, TryParseExact leaves
        /// DateTime.MinValue, which is stored instead of raising an error.
        /// </summary>
        private static DateTime ExtractDateTime(string vCardFieldValue)
        {
            if (!DateTime.TryParseExact(vCardFieldValue, "yyyyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo,
                System.Globalization.DateTimeStyles.None, out DateTime returnValue))
            {
                DateTime.TryParseExact(vCardFieldValue, "yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo,
                System.Globalization.DateTimeStyles.None, out returnValue);
            }
            return returnValue;
        }

        /// <summary>
        /// Removes the three custom properties, moves a recognised sector into Branch, and writes
        /// the rest into NOTES2; if every value is empty, NOTES2 is left untouched.
        /// </summary>
        private void ExtendWithSmartVitaWorldFields(VCardLines lines, IDictionary<FieldName, object> dataObjectFields)
        {
            var smartVitaWorldFields = GetSmartVitaWorldFields(lines);
            TryAddSectorToBranchField(smartVitaWorldFields, dataObjectFields);
            // Filtering happens after the sector move, so a sector stored in Branch is not
            // repeated in the notes.
            smartVitaWorldFields = smartVitaWorldFields.Where(field => !string.IsNullOrEmpty(field.Value))
                .ToDictionary(pair => pair.Key, pair => pair.Value);
            if (!smartVitaWorldFields.Any())
            {
                return;
            }
            ExtendNotesWithVitaFields(dataObjectFields, smartVitaWorldFields);
        }

        private void ExtendNotesWithVitaFields(IDictionary<FieldName, object> dataObjectFields,
            Dictionary<string, string> smartVitaWorldFields)
        {
            // Existing NOTES2 text, for instance from a mapped NOTE line, goes after the section;
            // when absent, string.Join treats the null as empty.
            dataObjectFields.TryGetValue(DATABASE_FIELD_NAME_NOTES2, out var notes);
            // Produces the section title, one "Title:\nvalue\n" block per field, then the old
            // notes, each joined with a newline.
            var notes2 = string.Join(NEW_LINE,
                    DorvaLin.Core.Base.Resource.Strings.Strings.SmartVitaWorldSectionTitle,
                    AddSmartVitaWorldFields(smartVitaWorldFields),
                    notes
                    );
            // Trimming drops the trailing newline left when there were no previous notes.
            dataObjectFields[DATABASE_FIELD_NAME_NOTES2] = notes2.Trim();
        }

        /// <summary>
        /// Every configured property gets an entry, with null when the card lacks it, so later
        /// lookups by key always succeed.
        /// </summary>
        private Dictionary<string, string> GetSmartVitaWorldFields(VCardLines lines) =>
            _smartVitaWorldFieldTitles.ToDictionary(
                field => field.Key,
                field =>
                {
                    var propertyLine = PopLineFromVCard(lines, field.Key);
                    return propertyLine?.Value;
                }
            );

        private string AddSmartVitaWorldFields(Dictionary<string, string> smartVitaWorldFields)
        {
            var smartVitaWorldData = smartVitaWorldFields
                .Select(field => GetSmartVitaWorldTag(field.Key, field.Value));
            return string.Join(NEW_LINE, smartVitaWorldData);
        }

        private void TryAddSectorToBranchField(IDictionary<string, string> smartVitaWorldFields,
            IDictionary<FieldName, object> dataObjectFields)
        {
            // Only an exact, case-sensitive match with a Branch display value is moved; any other
            // sector stays in the dictionary and ends up in the notes.
            var sector = smartVitaWorldFields[V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR];

            if (!GwBranchPossibleValues.Contains(sector))
            {
                return;
            }
            dataObjectFields[FieldNames.Address.Branch] = sector;
            smartVitaWorldFields.Remove(V_CARD_PROPERTY_SMART_VITA_WORLD_SECTOR);
        }

        private string GetSmartVitaWorldTag(string key, string value)
        {
            var title = _smartVitaWorldFieldTitles[key];
            // With the title "Offer" and the value "Consulting" this yields
            // "Offer:\nConsulting\n"; an empty value yields an empty string.
            return string.IsNullOrEmpty(value) ? string.Empty : $"{title}:\n{value}\n";
        }

        /// <summary>
        /// A line like "X-ZALDETOR-COUNTRYCODE;HOME:DE" stores "DE" in COUNTRY3.
        /// </summary>
        private void ProcessCountryCode(VCardLines lines, IDictionary<FieldName, object> dataObjectFields)
        {
            var line = PopLineFromVCard(lines, V_CARD_PROPERTY_ADDRESS_COUNTRY_CODE);
            if (!line.HasValue)
            {
                return;
            }

            var index = _addressSubtypeIndexes
                .Where(k => line.Value.Key.Parameters.ContainsKey(k.Key))
                .Select(k => k.Value)
                .FirstOrDefault();

            // A country code without a WORK, POSTAL or HOME parameter is dropped.
            if (string.IsNullOrEmpty(index))
            {
                return;
            }

            var value = line.Value.Value;
            // Stored as plain text without a definition or type check, and it overwrites any
            // COUNTRY value set by the common pass.
            dataObjectFields[$"{DATABASE_FIELD_NAME_COUNTRY}{index}"] = value;
        }

        /// <summary>
        /// Returns null when the property is absent; otherwise removes the line so no later pass
        /// handles it again.
        /// </summary>
        private static KeyValuePair<VCardKey, string>? PopLineFromVCard(VCardLines lines, string property)
        {
            if (!lines.TryGetLine(property, out var dataLine))
            {
                return null;
            }
            lines.Remove(dataLine.Key);
            return dataLine;
        }

        /// <summary>
        /// Anchored at both ends, so the whole value must be a data URI with a MIME type, a
        /// parameter part and a comma before the content.
        /// </summary>
        private static readonly Regex ImageRegex = new Regex("^data:(?'type'.+?);(?'encoding'.+),(?'content'.+)$");
    }
}
