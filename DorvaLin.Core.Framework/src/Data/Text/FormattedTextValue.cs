/*
 * Exposes a formatted text field whose content is read and written through a content reader and
 * writer, optionally paired with a plain-text field named by the field description. Content from
 * GetContentAsync or SetContentAsync is cached in _content, which then drives HasValue, Editable
 * and Problem. SetContentAsync runs its write through the plain-text field's listener in
 * suppressed mode. The two save hooks share two flags and must run in order: the before-hook
 * records dirtiness, plain-text changes during the save can add to it, and the after-hook raises
 * at most one ContentChanged and clears both flags.
 */
namespace DorvaLin.Core.Framework.Data.Text
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using VelreRa.Util.Event;
    using DorvaLin.Core.Framework.Data.Text.Content;
    using DorvaLin.Core.Framework.Data.ValueType;
    using LorleRix.Backend.Services.Text;
    
    /// <summary>
    /// Implementierung für Texte, die formatiert sein können und deren Formatierung
    /// in einem Backend-Type gespeichert ist.
    /// </summary>
    internal class FormattedTextValue : TextValueBase, IComplexValueWithDataObjectEvents
    {
        private readonly ITextFieldContentReader _textFieldContentReader;
        private readonly ITextFieldContentWriter _textFieldContentWriter;
        
        /// <summary>
        /// Null when the description names no plain-text field. In that case UnformattedText reads
        /// as an empty string and ignores writes.
        /// </summary>
        private readonly ICoreField _unformattedField;

        /// <summary>
        /// Null in the same case as _unformattedField, so SetContentAsync then writes without
        /// suppression.
        /// </summary>
        private readonly SuppressableEventListener<ICoreField, object, ValueChangedEventArgs>
            _unformattedFieldListener;

        /// <see cref="TextValueBase.MaxLength"/>
        public override int? MaxLength => null;

        /// <see cref="TextValueBase.HasValue"/>
        public override bool HasValue => GetHasValue();

        /// <see cref="TextValueBase.Editable"/>
        public override bool Editable => base.Editable && _content != null && _content.Editable;

        /// <see cref="TextValueBase.UnformattedText"/>
        public override string UnformattedText
        {
            get
            {
                if (_unformattedField == null)
                {
                    return string.Empty;
                }

                return GetFieldValue(_unformattedField);
            }
            
            set
            {
                if (_unformattedField != null)
                {
                    // SetFieldValue silently skips fields whose right is NoRight, so the
                    // assignment can have no effect.
                    SetFieldValue(_unformattedField, value);
                }
            }
        }

        /// <summary>
        /// Null until GetContentAsync or SetContentAsync has run. While null, Editable is false,
        /// Problem is null and HasValue falls back to the plain-text field.
        /// </summary>
        private ITextFieldContent _content;

        /// <see cref="TextValueBase.Problem"/>
        public override TextFieldProblem? Problem => _content?.Problem;

        /// <param name="sourceField">Quell-Feld dieses <cref name="ITextValue"/>s</param>
        /// <param name="description">Beschreibung des Feldes</param>
        internal FormattedTextValue(
            ITextFieldContentReader textFieldContentReader,
            ITextFieldContentWriter textFieldContentWriter,
            ICoreField sourceField,
            TextFieldDescription description)
            : base(sourceField, description)
        {
            _textFieldContentReader = textFieldContentReader;
            _textFieldContentWriter = textFieldContentWriter;

            if (description.UnformattedContentFieldName != null)
            {
                // The plain-text field is looked up by name on the same data object that owns the
                // source field.
                _unformattedField = CoreDataObject[description.UnformattedContentFieldName];
                // Subscribes to the plain-text field's ValueChanged so its edits reach
                // OnUnformattedFieldValueChanged.
                _unformattedFieldListener = new SuppressableEventListener<ICoreField, object, ValueChangedEventArgs>(
                    _unformattedField,
                    nameof(ICoreField.ValueChanged),
                    OnUnformattedFieldValueChanged);
            }
        }

        private bool GetHasValue()
        {
            if (_content != null)
            {
                // Once content is cached, its Empty flag alone decides, regardless of the
                // plain-text field.
                return !_content.Empty;
            }
            
            // Without cached content, a plain-text value of "" gives false and "abc" gives true.
            // With no plain-text field, the result is false.
            return _unformattedField != null && !string.IsNullOrEmpty(GetFieldValue(_unformattedField));
        }

        /// <see cref="TextValueBase.GetContentAsync"/>
        public override async Task<ITextFieldContent> GetContentAsync()
        {
            // Every call reads again and replaces the cache. The assignment's value is also what
            // gets returned.
            return _content = await _textFieldContentReader.ReadContentAsync(SourceField, Description);
        }
        
        /// <see cref="TextValueBase.SetContentAsync"/>
        public override async Task SetContentAsync(ITextFieldContent content)
        {
            // Editable needs cached editable content, so content must have been loaded first.
            // Otherwise the call returns without writing or raising anything.
            if (Editable)
            {
                // The cache is set before the write, so HasValue and Problem already reflect the
                // new content while it is being written.
                _content = content;

                if (_unformattedFieldListener != null)
                {
                    // Runs the write with this listener suppressed, so plain-text changes it
                    // causes do not trigger a second update and event.
                    await _unformattedFieldListener.ExecuteSuppressedAsync(
                        async () =>
                        {
                            await WriteContentAsync(content);
                        });
                }
                else
                {
                    await WriteContentAsync(content);
                }
            }
        }

        private async Task WriteContentAsync(ITextFieldContent content)
        {
            await _textFieldContentWriter.WriteContentAsync(SourceField, Description, content);
            // Passes the written content itself, so handlers get it without another read.
            TriggerContentChanged(content);
        }

        /// <summary>
        /// On the editing object, a plain-text edit makes the writer update the formatted content,
        /// and ContentChanged then loads it lazily via GetContentAsync. Elsewhere, the edit only
        /// counts while an editing-copy save is running.
        /// </summary>
        private void OnUnformattedFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (CoreDataObject.IsEditingObject)
            {
                _textFieldContentWriter.UpdateContentOnUnformattedValueChange(SourceField, Description);
                TriggerContentChanged();
            }
            else
            {
                if (_editingCopySavingInProgress)
                {
                    _editingCopyHasDirtyContent = true;
                }
            }
        }

        private bool _editingCopyHasDirtyContent;
        private bool _editingCopySavingInProgress;
        
        /// <see cref="IComplexValueWithDataObjectEvents.OnBeforeSaveEditableCopyAsync(ICoreDataObject)"/>
        public Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            // Set before the dirty check so plain-text changes arriving during the save are
            // recorded as well.
            _editingCopySavingInProgress = true;
            // The source field's counterpart with the same name on the editing copy.
            var field = editingCoreDataObject[SourceField.FieldName];
            _editingCopyHasDirtyContent = _textFieldContentWriter.HasDirtyContent(field, Description);

            return Task.CompletedTask;
        }
        
        /// <see cref="IComplexValueWithDataObjectEvents.OnAfterSaveEditableCopyAsync(ICoreDataObject)"/>
        public Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            // The finally block clears the in-progress flag even if a ContentChanged handler
            // throws.
            try
            {
                if (_editingCopyHasDirtyContent)
                {
                    // Cleared before raising, so one save yields at most one event.
                    _editingCopyHasDirtyContent = false;
                    TriggerContentChanged();
                }
            }
            finally
            {
                _editingCopySavingInProgress = false;
            }

            return Task.CompletedTask;
        }
    }
}
