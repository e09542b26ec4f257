using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend.Services.Text;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
	/// <summary>
	/// Writes a text field either as plain text only or, for formatted fields, as plain text when
	/// conversion drops all formatting and otherwise as a message file held in a field or passed to
	/// the backend service.
	/// </summary>
	internal class TextFieldContentWriter : ITextFieldContentWriter
	{
		private readonly ITextFieldContentConverter		_textFieldContentConverter;
		private readonly IStorageItemRepository			_storageItemRepository;
		private readonly IBackendTextFieldHandler		_backendTextFieldHandler;

		public TextFieldContentWriter(ITextFieldContentConverter textFieldContentConverter, IStorageItemRepository storageItemRepository, IBackendTextFieldHandler backendTextFieldHandler)
		{
			_textFieldContentConverter	=textFieldContentConverter;
			_storageItemRepository		=storageItemRepository;
			_backendTextFieldHandler	=backendTextFieldHandler;
		}

		public async Task WriteContentAsync(ICoreField sourceField, TextFieldDescription description, ITextFieldContent content)
		{
			if (description.Formatted)
			{
				await WriteFormattedContentAsync(sourceField, description, content);
			}
			else
			{
				await WriteUnformattedContentAsync(sourceField, description, content);
			}
		}

		/// <summary>
		/// Called when the plain text is edited: a formatted field's formatting no longer matches
		/// it and is dropped.
		/// </summary>
		public void UpdateContentOnUnformattedValueChange(ICoreField sourceField, TextFieldDescription description)
		{
			if (!description.Formatted)
				return;

			ClearFormattedContent(sourceField, description);
		}

		public bool HasDirtyContent(ICoreField sourceField, TextFieldDescription description)
		{
			// Without a root saving data object there is nothing tracked for saving, so nothing
			// counts as unsaved.
			if (!sourceField.CoreDataObject.TryGetWrappedSavingDataObject(out var rootSavingDataObject))
				return false;

			if (description.UnformattedContentFieldName!=null && rootSavingDataObject.IsFieldDirty(description.UnformattedContentFieldName))
				return true;

			// Unknown access kinds fall through and report no unsaved content.
			if (description.Formatted)
				switch (description.ContentAccess)
				{
					case TextFieldContentAccess.FieldValue:	return rootSavingDataObject.IsFieldDirty(description.FormattedContentFieldName);
					case TextFieldContentAccess.BackendFormattedFieldContent:		return rootSavingDataObject.IsFormattedTextFieldDirty(description.FormattedBackendAccessFieldName);
				}

			return false;
		}

		private async Task WriteUnformattedContentAsync(ICoreField sourceField, TextFieldDescription description, ITextFieldContent content)
		{
			if (description.UnformattedContentFieldName!=null)
			{
				var unformattedContentField=sourceField.CoreDataObject[description.UnformattedContentFieldName];

				// Plain text is written only when the field grants full rights; SetFieldValue
				// would accept any right above NoRight.
				if ((int)unformattedContentField.Right>=(int)FieldRight.Full)
				{
					var unformattedContent=await _textFieldContentConverter.ConvertContentToPlainTextAsync(content);

					SetFieldValue(unformattedContentField, await unformattedContent.ReadAsync());
				}
			}
		}

		private async Task WriteFormattedContentAsync(ICoreField sourceField, TextFieldDescription description, ITextFieldContent content)
		{
			ICoreField unformattedContentField=null;

			if (description.UnformattedContentFieldName!=null)
				unformattedContentField=sourceField.CoreDataObject[description.UnformattedContentFieldName];

			// Without a readable plain-text field there is nothing to try, so the formatted
			// content is always written.
			if (unformattedContentField!=null && (int)unformattedContentField.Right>(int)FieldRight.NoRight)
			{
				var unformattedContent=await _textFieldContentConverter.ConvertContentToPlainTextAsync(content);

				if (!unformattedContent.IsEmpty && unformattedContent.FormattingRemoved)
				{
					//if the unformatted content is successfully created, just set the field
					SetFieldValue(unformattedContentField, await unformattedContent.ReadAsync());

					//and clear the formatted content
					ClearFormattedContent(sourceField, description);

					//done here
					return;
				}

				//else, formatted content may be nonempty, and unformatted content empty - but wrong visible replacement
				//would be potentially worse, will keep empty
				RevertClearedFormattedContent(sourceField, description);

				//if backend handling sets empty plain content on unformatted field, always set, even if empty
				if (_backendTextFieldHandler.AlwaysSetUnformattedFieldValue)
					SetFieldValue(unformattedContentField, await unformattedContent.ReadAsync());
			}

			//write content for field contentFormat and access settings
			await SetFormattedContentAsync(sourceField, description, content);
		}

		private void ClearFormattedContent(ICoreField sourceField, TextFieldDescription description)
		{
			//if no data object, only backend service should be used
			var hasDataObject=sourceField.CoreDataObject.TryGetWrappedSavingDataObject(out var rootSavingDataObject);

			// The backend formatting is cleared only when a saving data object exists.
			if (!hasDataObject)
				return;

			//different access methods need to be handled explicitly, because if service is used, normal (save-time) writing does not take place
			switch (description.ContentAccess)
			{
				case TextFieldContentAccess.FieldValue:
					var formattedContentField=sourceField.CoreDataObject[description.FormattedContentFieldName];

					SetFieldValue(formattedContentField, null);
					break;

				// Service content is not written at save time, so this field's pending formatted
				// write is discarded here instead.
				case TextFieldContentAccess.BackendFormattedFieldContent:
					rootSavingDataObject.ClearDirtyFormattedTextField(description.FormattedBackendAccessFieldName);
					break;
			}

			// Runs after the per-access clearing for both access kinds.
			_backendTextFieldHandler.ClearFormatting(rootSavingDataObject, description);
		}

		/// <summary>
		/// Undoes a cleared formatting when the plain-text shortcut fails, so the formatted content
		/// written next is kept.
		/// </summary>
		private void RevertClearedFormattedContent(ICoreField sourceField, TextFieldDescription description)
		{
			//if no root saving data object, only service writing is performed anyway
			if (sourceField.CoreDataObject.TryGetWrappedSavingDataObject(out var rootSavingDataObject))
				_backendTextFieldHandler.RevertClearedFormatting(rootSavingDataObject, description);
		}

		private async Task SetFormattedContentAsync(ICoreField sourceField, TextFieldDescription description, ITextFieldContent content)
		{
			var format=description.PreferredFormat;

			// Only MHTML is stored; any other preferred format writes no formatted content.
			if (format==TextFieldContentFormat.Mhtml)
			{
				//using constant extension for temporary mime-message file, to allow HTML-embedding (however, HTML could be stored directly)
				var targetFile=_storageItemRepository.FieldContentFolder.GetFile((string)GUID.Generate(), new ContentType("message/rfc822", (string)null));

				// The stream is disposed before the file is read back or handed over, so the
				// written message is complete.
				using (var targetStream=await targetFile.GetWritableStreamAsync())
					await _textFieldContentConverter.ConvertContentToMessageAsync(content, targetStream);

				//depending on writing target, set field or backend field
				switch (description.ContentAccess)
				{
					case TextFieldContentAccess.FieldValue:
						var formattedContentField=sourceField.CoreDataObject[description.FormattedContentFieldName];

						//can simply set the value 
						SetFieldValue(formattedContentField, await targetFile.ReadStringAsync());
						break;

					case TextFieldContentAccess.BackendFormattedFieldContent:
						// With no saving data object the service write is skipped.
						if (sourceField.CoreDataObject.TryGetWrappedSavingDataObject(out var rootSavingDataObject))
							rootSavingDataObject.SetFormattedTextFieldContent(description.FormattedBackendAccessFieldName, targetFile, content.ETag);

						break;
				}
			}
		}

		private void SetFieldValue(ICoreField coreField, string fieldValue)
		{
			// Fields with no rights are left untouched rather than failing.
			if ((int)coreField.Right>(int)FieldRight.NoRight)
				coreField.SetValue(fieldValue);
		}
	}
}
