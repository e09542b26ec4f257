/*
 * Maps this backend's text fields to text field descriptions and keeps each field's content format
 * in a companion integer field, numbered 0 to 3 for plain, RTF, MHTML and RVF. The email body and
 * task internal notes get fixed formatted setups. Any other field is formatted only when four
 * things hold: it has an INT format field, it is Notes2 or a customizing further-notes field, and
 * it is either HTML-enabled or already holds a non-plain format. Reading, writing, clearing and
 * reverting all find the format field by applying GetFormatFieldName to the description's
 * FormattedBackendAccessFieldName.
 */
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Text
{
    public class GwBackendTextFieldHandler : BackendTextFieldHandlerBase
    {
        /// <summary>
        /// Stored values of the companion format field; GetContentFormat and SetContentFormat
        /// translate between these and TextFieldContentFormat.
        /// </summary>
        private const int FORMAT_PLAIN = 0;
        private const int FORMAT_RTF = 1;
        private const int FORMAT_MHTML = 2;
        private const int FORMAT_RVF = 3;

        private const string FIELD_FORMAT_SUFFIX = "_FORMAT";
        
        public override bool AlwaysSetUnformattedFieldValue => true;

        public GwBackendTextFieldHandler(IBackendSession backendSession) :
            base(backendSession)
        {
        }

        protected override TextFieldDescription GetTextFieldDescription(ObjectTypeName objectTypeName, FieldName fieldName, FieldDescription fieldDescription, IDataObject dataObject)
        {
            // The email body always uses backend email body access, whose format
            // GuessContentFormat reports as Mhtml without reading any content.
            if (objectTypeName == ObjectTypeNames.EMail && fieldName == FieldNames.EMail.Body)
            {
                return TextFieldDescription.CreateFormattedFromBackendEmailBody(FieldNames.EMail.Body);
            }

            var formatPossible = fieldDescription.FormatOption.HasFlag(FormatOption.HTML_ENABLED);
            var automaticTimestampSupportAssumed = objectTypeName == ObjectTypeNames.Task && fieldName == FieldNames.Task.InternalNotes;
            if (formatPossible && automaticTimestampSupportAssumed)
            {
                // Assume that the format is MHTML and the timestamp is always saved
                return TextFieldDescription.CreateFormattedFromFieldValue(
                    FieldNames.Task.InternalNotesFormatted,
                    FieldNames.Task.InternalNotes,
                    TextFieldContentFormat.Mhtml,
                    timestampAllowedOverride: true);
            }

            var preConfiguredFurtherNotesField = fieldName == FieldNames.Notes2;
            // Notes2 is already covered, so only other fields are looked up in the configured
            // list; a missing settings object or list yields false through the null-conditional
            // chain and the comparison with true.
            var customizingFurtherNotesField = !preConfiguredFurtherNotesField && BackendSession.Metadata.AdditionalSettings?.CustomizingFurtherNotesFields?.Contains(new QualifiedFieldName(objectTypeName, fieldName)) == true;
            var hasManuallySaveableFormatField = customizingFurtherNotesField;
            
            var formatFieldName = GetFormatFieldName(fieldName);
            // True only when the object type's schema declares the format field with field type
            // INT; an unknown type or absent schema gives false.
            var hasNumericFormatField = BackendSession.Metadata.TryGetObjectType(objectTypeName, out var objectType) &&
                (objectType.Schema != null) &&
                objectType.Schema.TryGetFieldDescription(formatFieldName, out var formatFieldDescription) &&
                formatFieldDescription.FieldTypeName == "INT";
            // A stored format above zero, meaning not plain, also makes formatting apply even when
            // the schema lacks HTML_ENABLED. A null value counts as 0.
            var containsFormatField = hasNumericFormatField && (dataObject.GetField<int?>(formatFieldName) ?? 0) > 0;

            // Example: Notes2 with an INT format field, no HTML_ENABLED flag and a stored format
            // of 2 passes; the same field with a stored 0 and no flag falls through to
            // unformatted. The field name serves both as the formatted content field and as the
            // backend access field.
            if (hasNumericFormatField && ((formatPossible || containsFormatField) && (preConfiguredFurtherNotesField || hasManuallySaveableFormatField)))
            {
                return TextFieldDescription.CreateFormattedFromBackendFieldContent(fieldName, fieldName, timestampAllowedOverride: true);
            }

            // Fields that reach here unformatted still get a timestamp override of true if they
            // are Notes2, a customizing further-notes field, or task internal notes without
            // HTML_ENABLED; all others pass null.
            var timestampSupported = (preConfiguredFurtherNotesField || hasManuallySaveableFormatField || automaticTimestampSupportAssumed)
                ? (bool?)true
                : null;
            return TextFieldDescription.CreateUnformatted(fieldName, timestampSupported);
        }

        public override TextFieldContentFormat GetContentFormat(IDataObject dataObject, TextFieldDescription description)
        {
            if (!description.Formatted)
            {
                return TextFieldContentFormat.Plain;
            }
            
            if (description.ContentAccess == TextFieldContentAccess.BackendFormattedFieldContent)
            {
                // A missing value, or a stored value outside 0 to 3, falls through to Plain.
                var formatValue = GetFormatFieldValue(description, dataObject);
                if (formatValue.HasValue)
                {
                    switch (formatValue.Value)
                    {
                        case FORMAT_PLAIN:
                            return TextFieldContentFormat.Plain;
                        case FORMAT_RTF:
                            return TextFieldContentFormat.Rtf;
                        case FORMAT_MHTML:
                            return TextFieldContentFormat.Mhtml;
                        case FORMAT_RVF:
                            return TextFieldContentFormat.Rvf;
                    }
                }
                return TextFieldContentFormat.Plain;
            }

            // Reached for formatted descriptions without backend field content access, such as the
            // email body.
            return GuessContentFormat(dataObject, description);
        }

        public override void SetContentFormat(ISavingDataObject dataObject, TextFieldDescription description, TextFieldContentFormat contentFormat)
        {
            if (!description.Formatted || description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent)
            {
                return;
            }

            int formatValue;
            // Any format without a number of its own, such as Html, is stored as 0, the plain
            // value.
            switch (contentFormat)
            {
                case TextFieldContentFormat.Plain:
                    formatValue = FORMAT_PLAIN;
                    break;
                case TextFieldContentFormat.Rtf:
                    formatValue = FORMAT_RTF;
                    break;
                case TextFieldContentFormat.Mhtml:
                    formatValue = FORMAT_MHTML;
                    break;
                case TextFieldContentFormat.Rvf:
                    formatValue = FORMAT_RVF;
                    break;
                default:
                    formatValue = FORMAT_PLAIN;
                    break;
            }

            SetFormatFieldValue(description, dataObject, formatValue);
        }

        public override void ClearFormatting(ISavingDataObject dataObject, TextFieldDescription description)
        {
            // Same guard as SetContentFormat, which then writes 0 into the format field.
            if (!description.Formatted || description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent)
            {
                return;
            }

            SetContentFormat(dataObject, description, TextFieldContentFormat.Plain);
        }

        public override void RevertClearedFormatting(ISavingDataObject dataObject, TextFieldDescription description)
        {
            if (!description.Formatted || description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent)
            {
                return;
            }

            // Removes the format field from the saving object, dropping a value written there by
            // ClearFormatting or SetContentFormat.
            var formatFieldName = GetFormatFieldName(description.FormattedBackendAccessFieldName);
            dataObject.RemoveField(formatFieldName);
        }

        private int? GetFormatFieldValue(TextFieldDescription description, IDataObject dataObject)
        {
            var formatFieldName = GetFormatFieldName(description.FormattedBackendAccessFieldName);
            return dataObject.GetField<int?>(formatFieldName);
        }

        private void SetFormatFieldValue(TextFieldDescription description, IDataObject dataObject, int formatValue)
        {
            var fieldName = GetFormatFieldName(description.FormattedBackendAccessFieldName);
            dataObject.SetField(fieldName, formatValue);
        }

        /// <summary>
        /// Notes2 keeps its format in the dedicated GwNotesFormat field; every other name gets the
        /// suffix, for example NOTES becomes NOTES_FORMAT.
        /// </summary>
        private FieldName GetFormatFieldName(FieldName fieldName)
            => fieldName == FieldNames.Notes2 ? FieldNames.GwNotesFormat : (FieldName)$"{fieldName}{FIELD_FORMAT_SUFFIX}";
    }
}
