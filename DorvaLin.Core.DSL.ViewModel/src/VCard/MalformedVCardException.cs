/*
 * Exception raised when a vCard's text breaks its expected structure; each known failure has one
 * shared, ready-made instance carrying a fixed message.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.VCard
{
	public class MalformedVCardException : Exception
	{
		private const string MISSING_FILE_OUTLINE_MESSAGE = "The begin or the end token is missing from the vCard file";
		private const string MISSING_VERSION_MESSAGE = "The version token is missing from the vCard file";
		private const string MISSING_COLON_MESSAGE = "Colon is missing in some lines";
		private const string MISSING_FIELD_NAME_MESSAGE = "Field name is missing in some lines";

		public static readonly MalformedVCardException MissingFileOutline = new MalformedVCardException(MISSING_FILE_OUTLINE_MESSAGE);
		public static readonly MalformedVCardException MissingVersion = new MalformedVCardException(MISSING_VERSION_MESSAGE);
		public static readonly MalformedVCardException MissingColon = new MalformedVCardException(MISSING_COLON_MESSAGE);
		public static readonly MalformedVCardException MissingFieldName = new MalformedVCardException(MISSING_FIELD_NAME_MESSAGE);

		public MalformedVCardException() { }

		/// <summary>
		/// Private, so the fixed messages reach callers only through the four static instances; the
		/// public parameterless constructor gives the base default message.
		/// </summary>
		private MalformedVCardException(string message) : base(message) { }
	}
}
