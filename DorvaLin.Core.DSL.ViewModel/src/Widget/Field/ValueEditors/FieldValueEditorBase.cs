/*
 * Shared editing logic for field value editors that take text input and turn it into a typed
 * value. An edit session runs StartEditing, then any number of ValidateAndSet calls, then
 * FinishEditing. The pending text lives in _changedValue, where null means nothing entered since
 * the session began. FinishEditing converts that text through the subclass's
 * TryConvertFromEditorValue into a FieldValueEditingResult. Subclasses can accept, reject or
 * rewrite input in TryValidateEditorValue, and change events are raised by comparing state before
 * and after each input. ToInputValue shows the pending text, or, when there is none, the current
 * value converted back through ConvertToEditorValue.
 */
using System;
using DorvaLin.Core.Framework.Common.Validation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors
{
    /// <summary>
    /// EditingChanged is true when text was entered during the session, HasNewValue is true only if
    /// that text converted, and NewValue is default whenever HasNewValue is false.
    /// </summary>
    public readonly struct FieldValueEditingResult<TValue>
    {
        public bool EditingChanged { get; }

        public bool HasNewValue { get; }

        public TValue NewValue { get; }

        public FieldValueEditingResult(bool editingChanged, bool hasNewValue, TValue newValue)
        {
            EditingChanged = editingChanged;
            HasNewValue = hasNewValue;
            NewValue = newValue;
        }
    }

    public abstract class FieldValueEditorBase<TValue> : IFieldValueEditor<TValue>
    {
        private readonly Func<TValue> _getCurrentValueFunc;
        private readonly Func<Model.Data.IFieldDefinition> _getFieldDefinitionFunc;

        /// <summary>
        /// Null means no pending edit; an empty string means the user cleared the input, which is a
        /// real edit.
        /// </summary>
        private string _changedValue;

        public abstract FieldValueEditorInputType InputType { get; }

        protected Model.Data.IFieldDefinition FieldDefinition
        {
            get { return _getFieldDefinitionFunc?.Invoke(); }
        }

        public bool IsEditing { get; private set; }

        public event EventHandler EditingStarted;

        public event EventHandler EditingFinished;

        public bool IsEditingValueChanged
        {
            get { return _changedValue != null; }
        }

        public bool IsEditingValueEmpty
        {
            get { return string.IsNullOrEmpty(_changedValue); }
        }

        /// <summary>
        /// Three states: null when no edit is pending, true when the pending text is empty, false
        /// otherwise; comparing before and after detects transitions for EditingValueEmptyChanged.
        /// </summary>
        private bool? EditingValueEmptyState
        {
            get
            {
                if (_changedValue == null)
                {
                    return null;
                }

                return string.IsNullOrEmpty(_changedValue);
            }
        }

        public event FieldValueEditingValueChangedEventHandler EditingValueChanged;

        public event EventHandler EditingValueEmptyChanged;

        protected FieldValueEditorBase(Func<TValue> getCurrentValueFunc, Func<Model.Data.IFieldDefinition> getFieldDefinitionFunc)
        {
            _getCurrentValueFunc = getCurrentValueFunc;
            _getFieldDefinitionFunc = getFieldDefinitionFunc;
        }

        public void StartEditing()
        {
            // A repeated StartEditing call is ignored, so pending text survives and EditingStarted
            // fires once per session.
            if (IsEditing)
            {
                return;
            }

            _changedValue = null;

            IsEditing = true;

            EditingStarted?.Invoke(this, EventArgs.Empty);
        }

        public FieldValueEditingResult<TValue> FinishEditing()
        {
            if (!IsEditing)
            {
                // Finishing with no session open reports that nothing changed.
                return new FieldValueEditingResult<TValue>(false, false, default(TValue));
            }

            IsEditing = false;

            // Raised before the pending text is taken, so handlers see IsEditing false while
            // IsEditingValueChanged still reflects the session.
            EditingFinished?.Invoke(this, EventArgs.Empty);

            var changedValue = _changedValue;
            _changedValue = null;

            if (changedValue == null)
            {
                return new FieldValueEditingResult<TValue>(false, false, default(TValue));
            }

            if (TryConvertFromEditorValue(changedValue, out TValue value))
            {
                return new FieldValueEditingResult<TValue>(true, true, value);
            }

            // Text was entered but did not convert, so the result reports a change without a
            // usable value.
            return new FieldValueEditingResult<TValue>(true, false, default(TValue));
        }

        public ValueValidationResult ValidateAndSet(string inputValue)
        {
            // Both snapshots are taken before validation so the finally block can compare them
            // with the new state.
            string changedValueBefore = _changedValue;
            var editingValueEmptyStateBefore = EditingValueEmptyState;

            try
            {
                if (TryValidateEditorValue(inputValue, out bool modified, out string modifiedEditorValue))
                {
                    if (modified)
                    {
                        _changedValue = modifiedEditorValue;
                        return ValueValidationResult.Modified;
                    }
                    else
                    {
                        _changedValue = inputValue;
                        return ValueValidationResult.Accepted;
                    }
                }
                else
                {
                    // Rejected input leaves _changedValue as it was, so the finally block raises
                    // no events.
                    return ValueValidationResult.Rejected;
                }
            }
            finally
            {
                // Runs on every return path. Example: pending null, input "" accepted; the text
                // changes from null to "", so EditingValueChanged fires with both sides "" because
                // null is reported as empty, and the empty state moves from null to true, firing
                // EditingValueEmptyChanged.
                if (!Equals(changedValueBefore, _changedValue))
                {
                    EditingValueChanged?.Invoke(this, changedValueBefore ?? string.Empty, _changedValue ?? string.Empty);
                }

                if (editingValueEmptyStateBefore != EditingValueEmptyState)
                {
                    EditingValueEmptyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string ToInputValue()
        {
            // Pending text wins over the stored value, so the input keeps showing what the user
            // typed until it is committed or discarded.
            string valueToConvert = _changedValue ?? ConvertToEditorValue(_getCurrentValueFunc());

            return valueToConvert ?? string.Empty;
        }

        /// <summary>
        /// The default accepts every input unchanged.
        /// </summary>
        protected virtual bool TryValidateEditorValue(string editorValue, out bool modified, out string modifiedEditorValue)
        {
            modified = false;
            modifiedEditorValue = null;

            return true;
        }

        public event EventHandler ValueChanged;

        public void TriggerValueChanged()
        {
            // Discards pending text before notifying, so listeners calling ToInputValue see the
            // current stored value.
            _changedValue = null;

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected abstract bool TryConvertFromEditorValue(string editorValue, out TValue value);

        protected abstract string ConvertToEditorValue(TValue value);
    }
}
