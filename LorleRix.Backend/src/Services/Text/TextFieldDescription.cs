/*
 * Describes how one text field's content is reached: whether it is formatted, whether it is
 * read-only, where the formatted content comes from, and which field holds the unformatted copy.
 * Instances come only from the four internal factory methods, because the constructor is private.
 * Every property has a private setter, so outside code cannot change a description after it is
 * made.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Text
{
    public class TextFieldDescription
    {
        public bool Formatted { get; private set; }

        public bool ReadOnly { get; private set; }

        public TextFieldContentAccess ContentAccess { get; private set; }

        /// <summary>
        /// Set only by CreateFormattedFromFieldValue; every other factory leaves it null.
        /// </summary>
        public FieldName FormattedContentFieldName { get; private set; }

        /// <summary>
        /// Set only by CreateFormattedFromBackendFieldContent; every other factory leaves it null.
        /// </summary>
        public FieldName FormattedBackendAccessFieldName { get; private set; }

        /// <summary>
        /// Every factory sets this property from its argument.
        /// </summary>
        public FieldName UnformattedContentFieldName { get; private set; }

        /// <summary>
        /// Null means no preference. Both backend-access factories fix it at Mhtml, and
        /// CreateUnformatted leaves it null.
        /// </summary>
        public TextFieldContentFormat? PreferredFormat { get; private set; }

        /// <summary>
        /// Null means no override; the email-body factory never sets it.
        /// </summary>
        public bool? TimestampAllowedOverride { get; private set; }

        private TextFieldDescription()
        {
        }

        /// <summary>
        /// Formatted, editable content read directly from a field value, with an optional preferred
        /// format and timestamp override.
        /// </summary>
        internal static TextFieldDescription CreateFormattedFromFieldValue(FieldName formattedContentFieldName,
            FieldName unformattedContentFieldName, TextFieldContentFormat? preferredFormat = null,
            bool? timestampAllowedOverride = null)
        {
            return new TextFieldDescription
            {
                Formatted = true,
                ReadOnly = false,
                ContentAccess = TextFieldContentAccess.FieldValue,
                FormattedContentFieldName = formattedContentFieldName,
                UnformattedContentFieldName = unformattedContentFieldName,
                PreferredFormat = preferredFormat,
                TimestampAllowedOverride = timestampAllowedOverride
            };
        }

        /// <summary>
        /// Formatted, editable content read through the backend's field-content access. The
        /// preferred format is fixed at Mhtml, and FormattedContentFieldName stays null.
        /// </summary>
        internal static TextFieldDescription CreateFormattedFromBackendFieldContent(
            FieldName formattedBackendAccessFieldName, FieldName unformattedContentFieldName,
            bool? timestampAllowedOverride = null)
        {
            return new TextFieldDescription
            {
                Formatted = true,
                ReadOnly = false,
                ContentAccess = TextFieldContentAccess.BackendFormattedFieldContent,
                FormattedBackendAccessFieldName = formattedBackendAccessFieldName,
                UnformattedContentFieldName = unformattedContentFieldName,
                PreferredFormat = TextFieldContentFormat.Mhtml,
                TimestampAllowedOverride = timestampAllowedOverride
            };
        }

        /// <summary>
        /// The only read-only description: formatted email-body content with an Mhtml preference.
        /// Neither the formatted field names nor the timestamp override are set.
        /// </summary>
        internal static TextFieldDescription CreateFormattedFromBackendEmailBody(FieldName unformattedContentFieldName)
        {
            return new TextFieldDescription
            {
                Formatted = true,
                ReadOnly = true,
                ContentAccess = TextFieldContentAccess.BackendEmailBody,
                UnformattedContentFieldName = unformattedContentFieldName,
                PreferredFormat = TextFieldContentFormat.Mhtml
            };
        }

        /// <summary>
        /// Plain text read from a field value. Formatted is false, and PreferredFormat and both
        /// formatted field names stay null.
        /// </summary>
        internal static TextFieldDescription CreateUnformatted(FieldName unformattedContentFieldName,
            bool? timestampAllowedOverride = null)
        {
            return new TextFieldDescription
            {
                Formatted = false,
                ReadOnly = false,
                ContentAccess = TextFieldContentAccess.FieldValue,
                UnformattedContentFieldName = unformattedContentFieldName,
                TimestampAllowedOverride = timestampAllowedOverride
            };
        }
    }
}
