/*
 * Describes text fields per object type and field, and reads and writes their content format on a
 * data object. It can also clear formatting on objects being saved, or revert that clearing.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Text
{
	public interface IBackendTextFieldHandler
	{
		bool AlwaysSetUnformattedFieldValue { get; }

		TextFieldDescription GetTextFieldDescription(ObjectTypeName objectTypeName, FieldName fieldName, IDataObject dataObject);
		TextFieldContentFormat GetContentFormat(IDataObject dataObject, TextFieldDescription description);
		void SetContentFormat(ISavingDataObject dataObject, TextFieldDescription description, TextFieldContentFormat contentFormat);

		void ClearFormatting(ISavingDataObject dataObject, TextFieldDescription description);
		void RevertClearedFormatting(ISavingDataObject dataObject, TextFieldDescription description);
	}

	/// <summary>
	/// Where text content is taken from: the field value, backend formatted content or a backend
	/// email body.
	/// </summary>
	public enum TextFieldContentAccess
	{
		FieldValue,
		BackendFormattedFieldContent,
		BackendEmailBody
	}

	/// <summary>
	/// Content formats a text field can hold, as read by GetContentFormat and written by
	/// SetContentFormat.
	/// </summary>
	public enum TextFieldContentFormat
	{
		Plain,
		Rtf,
		Html,
		Mhtml,
		Rvf
	}
}
