/*
 * Represents a text field whose rich content is read and written through reader and writer
 * services, while its plain text lives in a separate field of the same data object, named by the
 * description. Editing needs both the base editability and more than read rights on that
 * plain-text field. Content writes run with that field's change listener suppressed, so its change
 * events during the write are not handled here. Direct changes to it ask the writer to update
 * content while the object is editing.
 */
using LorleRix.DomainEntity;
using System;
using System.Threading.Tasks;
using VelreRa.Util.Event;
using DorvaLin.Core.Framework.Data.Text.Content;
using LorleRix.Backend.Services.Text;

namespace DorvaLin.Core.Framework.Data.Text
{
	internal class UnformattedTextValue : TextValueBase
	{
		private readonly ITextFieldContentReader _textFieldContentReader;
		private readonly ITextFieldContentWriter _textFieldContentWriter;
		private readonly ICoreField _unformattedField;
		private readonly SuppressableEventListener<ICoreField, object, ValueChangedEventArgs> _unformattedFieldListener;

		public override int? MaxLength => GetFieldMaxLength(_unformattedField);

		public override bool HasValue => !string.IsNullOrEmpty(UnformattedText);

		public override bool Editable => base.Editable && _unformattedField.Right > FieldRight.Read;

		public override string UnformattedText
		{
			get => GetFieldValue(_unformattedField);
			set => SetFieldValue(_unformattedField, value);
		}

		public override TextFieldProblem? Problem
		{
			get
			{
				// Missing edit rights is the only problem reported, and otherwise the result is
				// null.
				if (!Editable)
				{
					return TextFieldProblem.NoEditRights;
				}

				return null;
			}
		}

		public UnformattedTextValue(ITextFieldContentReader textFieldContentReader, ITextFieldContentWriter textFieldContentWriter, ICoreField sourceField, TextFieldDescription description)
			: base(sourceField, description)
		{
			_textFieldContentReader = textFieldContentReader;
			_textFieldContentWriter = textFieldContentWriter;
			_unformattedField = CoreDataObject[description.UnformattedContentFieldName];
			_unformattedFieldListener = new SuppressableEventListener<ICoreField, object, ValueChangedEventArgs>(_unformattedField, nameof(ICoreField.ValueChanged), OnFieldValueChanged);
		}

		public override async Task<ITextFieldContent> GetContentAsync()
		{
			return await _textFieldContentReader.ReadContentAsync(SourceField, Description);
		}

		public override async Task SetContentAsync(ITextFieldContent content)
		{
			// When the value is not editable, the write is skipped silently and no event is
			// raised.
			if (Editable)
			{
				await _unformattedFieldListener.ExecuteSuppressedAsync(async () =>
				{
					await _textFieldContentWriter.WriteContentAsync(SourceField, Description, content);
					TriggerContentChanged(content);
				});
			}
		}

		private void OnFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
		{
			if (CoreDataObject.IsEditingObject)
			{
				_textFieldContentWriter.UpdateContentOnUnformattedValueChange(SourceField, Description);
			}
			// Listeners are notified without content, even when the object is not editing.
			TriggerContentChanged();
		}
	}
}
