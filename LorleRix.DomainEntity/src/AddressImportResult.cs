/*
 * Carries the outcome of an address import: the record count read from the file, task and imported
 * identifiers, trimmed fields, failed selection value mappings, failed field mappings and error
 * messages. Every value is set once through the constructor and exposed read-only, and JSON
 * conversion goes through its own converter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(AddressImportResultConverter))]
    public class AddressImportResult
    {
        public AddressImportResult(int numberOfRecordsInImportFile,
            IEnumerable<GUID> importTaskGguid,
            IEnumerable<GUID> importedGuids,
            IEnumerable<FieldName> trimmedFields,
            IEnumerable<string> failedSelectionValueMappings,
            IEnumerable<string> importErrors,
            IEnumerable<FieldName> failedFieldMappings)
        {
            // Sequences are stored exactly as passed, so a lazy sequence is evaluated again each
            // time a reader enumerates it.
            NumberOfRecordsInImportFile = numberOfRecordsInImportFile;
            ImportTaskGguid = importTaskGguid;
            ImportedGuids = importedGuids;
            TrimmedFields = trimmedFields;
            FailedSelectionValueMappings = failedSelectionValueMappings;
            ImportErrors = importErrors;
            FailedFieldMappings = failedFieldMappings;
        }

        public int NumberOfRecordsInImportFile { get; }
        public IEnumerable<GUID> ImportTaskGguid { get; }
        public IEnumerable<GUID> ImportedGuids { get; }
        public IEnumerable<FieldName> TrimmedFields { get; }
        public IEnumerable<string> FailedSelectionValueMappings { get; }
        public IEnumerable<string> ImportErrors { get; }

        public IEnumerable<FieldName> FailedFieldMappings { get; }
    }
}
