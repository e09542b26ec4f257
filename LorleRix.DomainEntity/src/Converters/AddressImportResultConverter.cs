/*
 * Builds an address import result from a JSON object holding a record count, a task id, and
 * optional arrays of imported ids, trimmed field names, failed selection value mappings, import
 * errors and failed field mappings. GetValue returns null for an absent key, and the
 * null-conditional chain passes that null on, so each optional list is null rather than empty when
 * its key is missing. The single task id is wrapped in a one-element array before the result is
 * built.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class AddressImportResultConverter : EntityConverter<AddressImportResult>
    {
        protected override AddressImportResult ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var data = JObject.Load(reader, LoadSettings);

            var numberOfRecordsInImportFile = data.Value<int>("numberOfRecordsInImportFile");
            var guid = data.Value<string>("importTaskGguid");
            // Values() flattens the array into its element tokens, and each is read as a string
            // and wrapped in a GUID.
            var importedGuids = data.GetValue("importedGuids")?.Value<JArray>()?.Values()
                .Select(x => new GUID(x.Value<string>()))
                .ToList();

            var trimmedFields = data.GetValue("trimmedFields")?.Value<JArray>()?
                .Select(x => new FieldName(x.Value<string>()))
                .ToList();
            var errorValueMappings = data.GetValue("failedSelectionValueMappings")?.Value<JArray>()?
                .Select(x => x.Value<string>())
                .ToList();
            
            var importErrors = data.GetValue("importErrors")?.Value<JArray>()?
                .Select(x => x.Value<string>())
                .ToList();
            
            var errorMappedFields = data.GetValue("failedFieldMappings")?.Value<JArray>()?
                .Select(x=>new FieldName(x.Value<string>()))
                .ToList();

            return new AddressImportResult(numberOfRecordsInImportFile, new[] { (GUID)guid }, importedGuids, trimmedFields,
                errorValueMappings, importErrors, errorMappedFields);
        }
    }
}
