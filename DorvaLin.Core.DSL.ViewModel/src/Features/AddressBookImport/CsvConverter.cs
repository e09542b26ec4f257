/*
 * Writes address book contacts to a delimited text file with one header line and one line per
 * contact. The object type definition is looked up first and supplies each field's type, which
 * decides how its value is formatted. A missing definition aborts with CsvConverterException
 * before the output stream is requested. The columns are the union of field names across all
 * contacts, minus the image-import field, plus a Tags column when tags are given. One column list
 * drives both the header and every data line, so values stay aligned with their headings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class CsvConverter : ICsvConverter
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public CsvConverter(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public async Task ConvertToCsvAsync(ObjectTypeName objectTypeName, AddressBookContacts contactsToConvert, string separator, VelreRa.Storage.ICrossPlatformFile outFile, string[] tags = null)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out IObjectTypeDefinition definition))
            {
                throw new CsvConverterException($"ObjectTypeDefinition {objectTypeName} is not found");
            }

            List<FieldName> fieldNames = new List<FieldName>();
            // Columns are collected from every contact, not just the first, so a field carried by
            // only some contacts still gets a column.
            GatherFieldNames(contactsToConvert, fieldNames);
            // Null or empty tags add no Tags column.
            if (tags?.Any() ?? false)
            {
                fieldNames.Add(FieldNames.Tags);
            }

            await WriteDataToFile(contactsToConvert, outFile, fieldNames, definition, separator, tags);
        }

        private async Task WriteDataToFile(AddressBookContacts contactsToConvert, VelreRa.Storage.ICrossPlatformFile file, List<FieldName> fieldNames, IObjectTypeDefinition definition, string separator, string[] tags)
        {
            // The writer wraps the stream from GetWritableStreamAsync and disposes it, along with
            // the stream, when the block ends.
            using (StreamWriter streamWriter = new StreamWriter(await file.GetWritableStreamAsync()))
            {
                // Each builder line ends with the separator; for example, columns A and B with
                // separator ";" give the header A;B;.
                streamWriter.WriteLine(CreateHeaderLine(fieldNames, separator));
                foreach (DataObject contact in contactsToConvert)
                {
                    streamWriter.WriteLine(CreateDataLine(contact, fieldNames, definition, separator, tags));
                }
                streamWriter.Flush();
            }
        }

        private void GatherFieldNames(AddressBookContacts contactsToConvert, List<FieldName> fieldNames)
        {
            // Clearing first means the list holds only this call's columns. The set drops names
            // repeated across contacts, and its enumeration order becomes the fixed column order
            // shared by header and data.
            fieldNames.Clear();
            HashSet<FieldName> fieldNameSet = new HashSet<FieldName>();

            foreach (DataObject record in contactsToConvert)
            {
                SaveFieldNames(record, fieldNameSet);
            }

            fieldNames.AddRange(fieldNameSet);
        }

        private void SaveFieldNames(IDataObject record, ISet<FieldName> fieldNameSet)
        {
            foreach (FieldName fieldName in record.Fields.Keys)
            {
                // The image-import field is excluded by its string form, so it never becomes a
                // column.
                if (!"IMAGE_FOR_IMPORT".Equals(fieldName.ToString()))
                {
                    fieldNameSet.Add(fieldName);
                }
            }
        }

        private string CreateHeaderLine(List<FieldName> fieldNames, string separator)
        {
            StringBuilder line = new StringBuilder();
            foreach (FieldName fieldName in fieldNames)
            {
                line.Append(fieldName);
                line.Append(separator);
            }
            return line.ToString();
        }

        private string CreateDataLine(IDataObject record, List<FieldName> fieldNames, IObjectTypeDefinition definition, string separator, string[] tags)
        {
            StringBuilder line = new StringBuilder();
            foreach (FieldName fieldName in fieldNames)
            {
                // When tags are given, they fill the Tags cell for every contact alike, in place
                // of any Tags value the record holds.
                if (fieldName.Equals(FieldNames.Tags) && (tags?.Any() ?? false))
                {
                    line.Append(GetTagsValueAsString(tags));
                }
                else
                {
                    line.Append(GetFieldValueAsString(record, fieldName, definition));
                }
                line.Append(separator);
            }
            return line.ToString();
        }

        private string GetFieldValueAsString(IDataObject record, FieldName fieldName, IObjectTypeDefinition definition)
        {
            // Fields missing from the definition fall back to String and are written as quoted
            // strings.
            FieldType fieldType = FieldType.String;
            if (definition.Fields.ContainsKey(fieldName))
            {
                fieldType = definition.Fields[fieldName].FieldType;
            }

            // The field type decides quoting: dates and booleans are written bare, Gguid and Link
            // values are written raw with no quoting or escaping, and every other type is quoted
            // and escaped.
            switch (fieldType)
            {
                case FieldType.DateTime:
                    return GetDateTimeFieldAsString(record, fieldName);
                case FieldType.Boolean:
                    return GetBoolFieldAsString(record, fieldName);
                case FieldType.Gguid:
                case FieldType.Link:
                    return record.GetField<string>(fieldName);
                default:
                    string value = record.GetField<string>(fieldName);
                    return EscapeStringValue(value);
            }
        }

        private string GetTagsValueAsString(string[] tags)
        {
            // Tags are joined with single spaces into one quoted cell; for example, x and y give
            // "x y".
            return EscapeStringValue(string.Join(" ", tags));
        }

        private string GetDateTimeFieldAsString(IDataObject record, FieldName fieldName)
        {
            // A missing date becomes a quoted empty string. A present one uses the sortable
            // yyyy-MM-ddTHH:mm:ss pattern, with no time zone.
            DateTime? dateTime = record.GetField<DateTime?>(fieldName);

            if (!dateTime.HasValue)
            {
                return EscapeStringValue(string.Empty);
            }
            return dateTime.Value.ToString("s");
        }

        private string GetBoolFieldAsString(IDataObject record, FieldName fieldName)
        {
            // The nullable read separates an unset value from false; only once a value exists is
            // the field read again as bool.
            if (record.GetField<bool?>(fieldName).HasValue)
            {
                return record.GetField<bool>(fieldName) ? "true" : "false";
            }
            return EscapeStringValue(string.Empty);
        }

        private string EscapeStringValue(string stringToEscape)
        {
            // Embedded quotes are doubled and the whole value is wrapped in quotes, so a"b becomes
            // "a""b". Null yields an empty quoted value "".
            string escapedString = stringToEscape?.Replace("\"", "\"\"");
            return $"\"{escapedString}\"";
        }
    }
}
