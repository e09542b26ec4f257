/*
 * Builds a ContactsInGeoTile from a flat JSON object whose keys are column-style names. The two
 * GUID columns are kept only when GUID.IsValid accepts them, and otherwise they become empty
 * strings. ISORGANISATION is set from the text of its token. The remaining text columns are copied
 * as strings, or as null when the key is absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LorleRix.DomainEntity.Maps;

namespace LorleRix.DomainEntity.Converters
{
    public class ContactsInGeoTileConverter : EntityConverter<ContactsInGeoTile>
    {
        protected override ContactsInGeoTile ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);
            // ToString gives the token's text, and the null check turns a missing key into null
            // before validation.
            var addressGuid = jObject["C.ADDRESSGGUID"]?.ToString();

            var addressGuidValue = string.Empty;

            // An empty or invalid value leaves the empty-string default in place, so AddressGuid
            // is never null.
            if (!string.IsNullOrEmpty(addressGuid) && GUID.IsValid(addressGuid))
            {
                addressGuidValue = GUID.Parse(addressGuid);
            }

            var sourceGuid = jObject["C.SOURCEGGUID"]?.ToString();

            var sourceGuidValue = string.Empty;

            if (!string.IsNullOrEmpty(sourceGuid) && GUID.IsValid(sourceGuid))
            {
                sourceGuidValue = GUID.Parse(sourceGuid);
            }

            var isOrganisationString = jObject["ISORGANISATION"]?.ToString();

            // A JSON boolean true prints as "True", so both true and the string "True" give true.
            // The string "true" gives false because Equals is case-sensitive.
            var isOrganisation = isOrganisationString != null && isOrganisationString.Equals("True");

            return new ContactsInGeoTile
            {
                AddressGuid = addressGuidValue,
                SourceGuid = sourceGuidValue,
                ChristianName = jObject["CHRISTIANNAME"]?.ToString(),
                Country1 = jObject["COUNTRY1"]?.ToString(),
                IsOrganisation = isOrganisation,
                Name = jObject["NAME"]?.ToString(),
                Street1 = jObject["STREET1"]?.ToString(),
                Town1 = jObject["TOWN1"]?.ToString(),
                Zip1 = jObject["ZIP1"]?.ToString()
            };
        }
    }
}
