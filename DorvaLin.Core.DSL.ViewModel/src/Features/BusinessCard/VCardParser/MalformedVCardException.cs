/*
 * Reports a structurally broken vCard through four preset instances, one each for a missing
 * begin/end outline, a missing version, a line without a colon, and a line without a field name.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    public class MalformedVCardException : Exception
    {
        private const string MISSING_FILE_OUTLINE_MESSAGE = "The begin or the end token is missing from the vCard file";
        private const string MISSING_VERSION_MESSAGE = "The version token is missing from the vCard file";
        private const string MISSING_COLON_MESSAGE = "Colon is missing in some lines";
        private const string MISSING_FIELD_NAME_MESSAGE = "Field name is missing in some lines";

        public MalformedVCardException() { }

        /// <summary>
        /// Private, so instances carrying a message come only from the four static fields. The
        /// public constructor leaves the base Exception default message.
        /// </summary>
        private MalformedVCardException(string message) : base(message) { }

        public static readonly MalformedVCardException MissingFileOutline = new MalformedVCardException(MISSING_FILE_OUTLINE_MESSAGE);

        public static readonly MalformedVCardException MissingVersion = new MalformedVCardException(MISSING_VERSION_MESSAGE);

        public static readonly MalformedVCardException MissingColon = new MalformedVCardException(MISSING_COLON_MESSAGE);

        public static readonly MalformedVCardException MissingFieldName = new MalformedVCardException(MISSING_FIELD_NAME_MESSAGE);
    }
}
