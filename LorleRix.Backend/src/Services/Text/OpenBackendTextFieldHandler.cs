/*
 * Maps this backend's text fields to text field descriptions and records their format in a
 * companion string field holding "plain" or "HTML". A field is formatted when its schema is
 * HTML-enabled and declares a STRING format field named after it plus FORMAT. The email body is
 * always formatted and read from its own field value. GetContentFormat reads the stored string for
 * backend content; for the email body it reads the ContentType media type before falling back to
 * GuessContentFormat. Only Mhtml is written as "HTML", so every other format is saved as plain.
 */
using LorleRix.DomainEntity;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Text
{
    public class OpenBackendTextFieldHandler : BackendTextFieldHandlerBase
    {
        private const string FORMAT_PLAIN = "plain";
        /// <summary>
        /// Compared after uppercasing the stored value, so "html" and "Html" also match.
        /// </summary>
        private const string FORMAT_HTML = "HTML";

        /// <summary>
        /// No separator: a field named NOTES has its format in NOTESFORMAT.
        /// </summary>
        private const string FIELD_FORMAT_SUFFIX = "FORMAT";
        
        public override bool AlwaysSetUnformattedFieldValue => false;

        public OpenBackendTextFieldHandler(IBackendSession backendSession) :
            base(backendSession)
        {
        }

        protected override TextFieldDescription GetTextFieldDescription(ObjectTypeName objectTypeName, FieldName fieldName, FieldDescription fieldDescription, IDataObject dataObject)
        {
            // Computed first because every description kind returned below carries it.
            var timestampAllowedOverride = GetTimestampAllowedOverride(objectTypeName, fieldName);

            if (objectTypeName == ObjectTypeNames.EMail && fieldName == FieldNames.EMail.Body)
            {
                return TextFieldDescription.CreateFormattedFromFieldValue(FieldNames.EMail.Body, FieldNames.EMail.Body, timestampAllowedOverride: timestampAllowedOverride);
            }

            var formatPossible = fieldDescription.FormatOption.HasFlag(FormatOption.HTML_ENABLED);
            // Both conditions are needed: HTML_ENABLED on the field itself, and a STRING format
            // field in the object type's schema.
            if (formatPossible && ContainsFormatField(objectTypeName, fieldName))
            {
                return TextFieldDescription.CreateFormattedFromBackendFieldContent(fieldName, fieldName, timestampAllowedOverride: timestampAllowedOverride);
            }

            return TextFieldDescription.CreateUnformatted(fieldName, timestampAllowedOverride: timestampAllowedOverride);
        }

        public override TextFieldContentFormat GetContentFormat(IDataObject dataObject, TextFieldDescription description)
        {
            if (!description.Formatted)
            {
                return TextFieldContentFormat.Plain;
            }

            if (description.ContentAccess == TextFieldContentAccess.BackendFormattedFieldContent)
            {
                var formatValue = GetFormatFieldValue(description, dataObject)?.ToUpperInvariant();
                switch (formatValue)
                {
                    // A stored "HTML" is read as Mhtml, not Html, matching SetContentFormat, which
                    // writes "HTML" only for Mhtml; null and any other value give Plain.
                    case FORMAT_HTML:
                        return TextFieldContentFormat.Mhtml;
                    default:
                        return TextFieldContentFormat.Plain;
                }
            }

            if (description.ContentAccess == TextFieldContentAccess.FieldValue && description.FormattedContentFieldName == FieldNames.EMail.Body)
            {
                var contentType = dataObject.GetField<string>(FieldNames.EMail.ContentType);
                if (!string.IsNullOrEmpty(contentType))
                {
                    // Only the media type before the first semicolon counts, trimmed and
                    // lowercased, so "Text/HTML; charset=utf-8" becomes "text/html" and gives
                    // Html. Other types, or an empty ContentType, fall through to
                    // GuessContentFormat, which returns Plain for field value access.
                    switch (contentType.Split(';')[0].Trim().ToLowerInvariant())
                    {
                        case "text/html":
                            return TextFieldContentFormat.Html;
                        case "text/plain":
                            return TextFieldContentFormat.Plain;
                        default:
                            break;
                    }
                }
            }

            return GuessContentFormat(dataObject, description);
        }

        public override void SetContentFormat(ISavingDataObject dataObject, TextFieldDescription description, TextFieldContentFormat contentFormat)
        {
            if (!description.Formatted || description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent)
            {
                return;
            }

            // Html, Rtf, Rvf and Plain all store "plain".
            var formatValue = contentFormat == TextFieldContentFormat.Mhtml
                ? FORMAT_HTML
                : FORMAT_PLAIN;

            SetFormatFieldValue(description, dataObject, formatValue);
        }

        public override void ClearFormatting(ISavingDataObject dataObject, TextFieldDescription description)
        {
            if (!description.Formatted || description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent)
            {
                return;
            }

            // Writes null to the field named by GetFormattedContentFieldName; the cast to object
            // gives the null a type for the SetField call.
            var formatFieldName = description.FormattedBackendAccessFieldName.GetFormattedContentFieldName();
            dataObject.SetField(formatFieldName, (object)null);
        }

        public override void RevertClearedFormatting(ISavingDataObject dataObject, TextFieldDescription description)
        {
            if (!description.Formatted || description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent)
            {
                return;
            }

            // Removes the same field that ClearFormatting nulled, discarding that pending change
            // on the saving object.
            var formatFieldName = description.FormattedBackendAccessFieldName.GetFormattedContentFieldName();
            dataObject.RemoveField(formatFieldName);
        }

        private bool ContainsFormatField(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            var formatFieldName = GetFormatFieldName(fieldName);
            // False when the object type is unknown, has no schema, lacks the format field, or
            // types it as anything other than STRING.
            return BackendSession.Metadata.TryGetObjectType(objectTypeName, out var objectType) && (objectType.Schema != null) &&
                objectType.Schema.TryGetFieldDescription(formatFieldName, out var formatFieldDescription) &&
                formatFieldDescription.FieldTypeName == "STRING";
        }

        private string GetFormatFieldValue(TextFieldDescription description, IDataObject dataObject)
        {
            var formatFieldName = GetFormatFieldName(description.FormattedBackendAccessFieldName);
            return dataObject.GetField<string>(formatFieldName);
        }

        private void SetFormatFieldValue(TextFieldDescription description, IDataObject dataObject, string formatValue)
        {
            var formatFieldName = GetFormatFieldName(description.FormattedBackendAccessFieldName);
            dataObject.SetField(formatFieldName, formatValue);
        }

        private FieldName GetFormatFieldName(FieldName fieldName) => (FieldName)$"{fieldName}{FIELD_FORMAT_SUFFIX}";

        private bool? GetTimestampAllowedOverride(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            // && binds tighter than ||, so this matches Notes2 on any object type, or the body of
            // an email.
            if (fieldName == FieldNames.Notes2 || objectTypeName == ObjectTypeNames.EMail && fieldName == FieldNames.EMail.Body)
            {
                return true;
            }
            return null;
        }
    }
}
