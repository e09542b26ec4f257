/*
 * Shared base for the backend text field handlers. It looks up a field's schema description in the
 * session metadata before handing off to the subclass. It also offers a content-sniffing fallback
 * that subclasses call when no stored format applies. Reading, writing, clearing and reverting
 * formats are left entirely to subclasses. GuessContentFormat checks the formatted content against
 * RTF, HTML and MIME markers in a fixed order.
 */
using System;
using LorleRix.DomainEntity;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Services.Text
{
    public abstract class BackendTextFieldHandlerBase : IBackendTextFieldHandler
    {
        /// <summary>
        /// Matched only as a prefix and ignoring case, so "&lt;HTML&gt;" and "&lt;!DOCTYPE
        /// html&gt;" both count, as does any longer tag beginning with one of these.
        /// </summary>
        private static readonly string[] HtmlStartingStrings = { "<html", "<body", "<!doctype html" };

        private const string UNICODE_PREAMBLE = "\uFEFF";

        protected readonly IBackendSession BackendSession;

        public abstract bool AlwaysSetUnformattedFieldValue { get; }
        
        protected BackendTextFieldHandlerBase(IBackendSession backendSession)
        {
            BackendSession = backendSession;
        }

        /// <summary>
        /// Returns null when the object type is unknown, has no schema, or its schema lacks the
        /// field; only a found field reaches the subclass overload.
        /// </summary>
        public TextFieldDescription GetTextFieldDescription(ObjectTypeName objectTypeName, FieldName fieldName, IDataObject dataObject)
        {
            if (!BackendSession.Metadata.TryGetObjectType(objectTypeName, out var objectType) || (objectType.Schema == null) ||
                !objectType.Schema.TryGetFieldDescription(fieldName, out var fieldDescription))
            {
                return null;
            }

            return GetTextFieldDescription(objectTypeName, fieldName, fieldDescription, dataObject);
        }

        protected abstract TextFieldDescription GetTextFieldDescription(ObjectTypeName objectTypeName, FieldName fieldName, FieldDescription fieldDescription, IDataObject dataObject);

        public abstract TextFieldContentFormat GetContentFormat(IDataObject dataObject, TextFieldDescription description);

        public abstract void SetContentFormat(ISavingDataObject dataObject, TextFieldDescription description, TextFieldContentFormat contentFormat);

        public abstract void ClearFormatting(ISavingDataObject dataObject, TextFieldDescription description);

        public abstract void RevertClearedFormatting(ISavingDataObject dataObject, TextFieldDescription description);

        protected TextFieldContentFormat GuessContentFormat(IDataObject dataObject, TextFieldDescription description)
        {
            if (description.ContentAccess == TextFieldContentAccess.BackendEmailBody)
            {
                return TextFieldContentFormat.Mhtml;
            }

            // Only backend formatted field content with a named formatted field is inspected;
            // every other access kind counts as Plain.
            if (description.ContentAccess != TextFieldContentAccess.BackendFormattedFieldContent || description.FormattedContentFieldName == null)
            {
                return TextFieldContentFormat.Plain;
            }

            var formattedContent = dataObject.GetField<string>(description.FormattedContentFieldName);
            if (string.IsNullOrEmpty(formattedContent))
            {
                return TextFieldContentFormat.Plain;
            }

            // RTF is tested before HTML, so content starting with "{\rtf1" is Rtf even if HTML
            // markup appears later.
            if (formattedContent.StartsWith("{\\rtf1", StringComparison.OrdinalIgnoreCase))
            {
                return TextFieldContentFormat.Rtf;
            }

            if (StartsWithHtmlTags(formattedContent))
            {
                return TextFieldContentFormat.Html;
            }

            // Checked anywhere in the text and case-sensitively, and only after both prefix tests
            // have failed.
            if (formattedContent.Contains("MIME-Version:"))
            {
                return TextFieldContentFormat.Mhtml;
            }

            return TextFieldContentFormat.Plain;
        }

        private bool StartsWithHtmlTags(string formattedContent)
        {
            var startIndex = 0;
            if (formattedContent.StartsWith(UNICODE_PREAMBLE, StringComparison.Ordinal))
            {
                startIndex++;
            }

            foreach (var htmlStartingString in HtmlStartingStrings)
            {
                if (formattedContent.Length >= startIndex + htmlStartingString.Length &&
                    string.Equals(formattedContent.Substring(startIndex, htmlStartingString.Length), htmlStartingString, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
