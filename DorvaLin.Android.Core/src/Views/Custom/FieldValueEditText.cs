/*
 * Keeps the text of an EditText and an IFieldValueEditor in step in both directions. User edits go
 * to the editor through ValidateAndSet, and value changes raised by the editor are written back as
 * text from ToInputValue. Two flags stop the loop between them: one makes the text listener ignore
 * text the control writes itself, and the other makes the editor listener ignore events raised
 * while the control is updating the editor. A nested manager acts as both key listener and input
 * filter, limiting typed characters by input type and culture, while SetText writes with that
 * filter switched off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Validation;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Views.Custom
{
    /// <summary>
    /// Registered under a Java name so layouts can inflate it. Gaining focus runs
    /// EditingStartedCommand and losing focus runs EditingFinishedCommand.
    /// </summary>
    [Register("dorvaLin.android.core.views.custom.FieldValueEditText")]
    public class FieldValueEditText : EditText
    {
        /// <summary>
        /// True while UpdateTextBox writes Text, so OnAfterTextChanged does not send that text back
        /// to the editor as user input.
        /// </summary>
        private bool _textBoxChangedProgrammatically;
        /// <summary>
        /// True while the control itself changes the editor (ValidateAndSet) or installs an input
        /// type, so a ValueChanged raised meanwhile does not rewrite the text box.
        /// </summary>
        private bool _valueEditorChangedProgrammatically;
        /// <summary>
        /// Records whether OnValueEditorValueChanged is subscribed, so it is removed at most once,
        /// whether by detaching or by replacing the editor.
        /// </summary>
        private bool _valueEditorChangeRegistered;

        private IFieldValueEditor _valueEditor;

        /// <summary>
        /// Backing field for Readonly; the input type manager also reads it through the view to
        /// swallow key events.
        /// </summary>
        private bool _readonly;

        /// <summary>
        /// Used when the runtime wraps an existing Java instance; unlike the other constructors, it
        /// does not call Setup.
        /// </summary>
        protected FieldValueEditText(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FieldValueEditText(Context context) : base(context)
        {
            Setup();
        }

        public FieldValueEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public FieldValueEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
            Setup();
        }

        public FieldValueEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            Setup();
        }

        /// <summary>
        /// Shared by the public constructors. It turns off saving of this view's state, so shown
        /// text comes from the value editor and not from restored state. It makes the keyboard's
        /// action key move to the next field and sets plain text without suggestions until an
        /// editor supplies its own input type.
        /// </summary>
        private void Setup()
        {
            SaveEnabled = false;
            ImeOptions = ImeAction.Next;
            InputType = InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
        }

        /// <summary>
        /// Only the text listener is added here. The editor's ValueChanged subscription is made by
        /// the ValueEditor setter, so after a detach, editor changes reach the text box again only
        /// once ValueEditor is assigned anew.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            RegisterValueEditingEvents();
        }

        /// <summary>
        /// Unsubscribes before the base call, removing the text listener and, if it is registered,
        /// the editor's ValueChanged handler.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            UnregisterValueEditingEvents();
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Assigning an editor moves the ValueChanged subscription from the old editor to the new
        /// one, applies the new editor's input type and rewrites the text. Assigning null clears
        /// the text and leaves the previous input type manager installed.
        /// </summary>
        public IFieldValueEditor ValueEditor
        {
            get { return _valueEditor; }
            set
            {
                var oldValue = _valueEditor;
                _valueEditor = value;
                HandleValueEditorChanged(oldValue);
            }
        }

        public ICommand EditingStartedCommand { get; set; }
        public ICommand EditingFinishedCommand { get; set; }

        /// <summary>
        /// Base handling runs first; each command gets a null parameter and is skipped when unset.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);

            if (gainFocus)
            {
                EditingStartedCommand?.Execute(null);
            }
            else
            {
                EditingFinishedCommand?.Execute(null);
            }
        }

        private void RegisterValueEditingEvents()
        {
            AfterTextChanged += OnAfterTextChanged;
        }

        private void UnregisterValueEditingEvents()
        {
            AfterTextChanged -= OnAfterTextChanged;

            // The setter has already moved the subscription to whichever editor is current, so the
            // current ValueEditor is the one to unsubscribe from.
            if (_valueEditorChangeRegistered && ValueEditor != null)
            {
                ValueEditor.ValueChanged -= OnValueEditorValueChanged;
                _valueEditorChangeRegistered = false;
            }
        }

        /// <summary>
        /// The steps run in order: the old editor is unsubscribed before the new one is subscribed,
        /// and SetInputType installs the manager before UpdateTextBox writes the text. That write
        /// then goes through SetText's unfiltered path.
        /// </summary>
        private void HandleValueEditorChanged(IFieldValueEditor oldValueEditor)
        {
            if (oldValueEditor != null && _valueEditorChangeRegistered)
            {
                oldValueEditor.ValueChanged -= OnValueEditorValueChanged;
                _valueEditorChangeRegistered = false;
            }

            if (ValueEditor != null)
            {
                ValueEditor.ValueChanged += OnValueEditorValueChanged;
                _valueEditorChangeRegistered = true;

                SetInputType(ValueEditor.InputType);
            }

            UpdateTextBox();
        }

        /// <summary>
        /// Rewrites Text from ToInputValue, or with an empty string when there is no editor, while
        /// the flag keeps OnAfterTextChanged from treating it as typing. The caret position is read
        /// before the write so it can be restored afterwards. The finally block clears the flag
        /// even if the write throws.
        /// </summary>
        private void UpdateTextBox()
        {
            _textBoxChangedProgrammatically = true;

            try
            {
                var selectionStart = SelectionStart;

                var inputValue = ValueEditor?.ToInputValue() ?? string.Empty;
                Text = inputValue;

                if (inputValue.Length > 0)
                {
                    // The caret is clamped to the text length. For example, caret 5 with new text
                    // "123" lands at 3, after the last character.
                    SetSelection(Math.Min(selectionStart, inputValue.Length));
                }
            }
            finally
            {
                _textBoxChangedProgrammatically = false;
            }
        }

        /// <summary>
        /// Changes raised by the editor refresh the text. Changes the control made itself through
        /// ValidateAndSet are ignored, because the text already holds them.
        /// </summary>
        private void OnValueEditorValueChanged(object sender, EventArgs eventArgs)
        {
            if (_valueEditorChangedProgrammatically || ValueEditor == null)
            {
                return;
            }

            UpdateTextBox();
        }

        /// <summary>
        /// Each user edit goes to ValidateAndSet. For any result other than Accepted, the text is
        /// rewritten from the editor's current value, which undoes the edit. For example, if the
        /// editor rejects "1-2", the box reverts to whatever ToInputValue returns. The flag keeps
        /// the editor's own ValueChanged from also rewriting the text during this.
        /// </summary>
        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs eventArgs)
        {
            if (_textBoxChangedProgrammatically || ValueEditor == null)
            {
                return;
            }

            _valueEditorChangedProgrammatically = true;

            try
            {
                var validationResult = ValueEditor.ValidateAndSet(Text);
                if (validationResult != ValueValidationResult.Accepted)
                {
                    UpdateTextBox();
                }
            }
            finally
            {
                _valueEditorChangedProgrammatically = false;
            }
        }

        /// <summary>
        /// Setting the current value again does nothing. When read-only, the cursor is hidden and
        /// the selection action menu is suppressed. Once an input type manager is installed as the
        /// key listener, key events are also swallowed. Enabled and focusable are left untouched.
        /// </summary>
        public bool Readonly
        {
            get { return _readonly; }
            set
            {
                if (_readonly == value)
                {
                    return;
                }

                _readonly = value;

                UpdateReadonlyState();
            }
        }

        private void UpdateReadonlyState()
        {
            if (_readonly)
            {
                MakeReadonly();
            }
            else
            {
                MakeEditable();
            }
        }

        private void MakeReadonly()
        {
            SetCursorVisible(false);
            CustomSelectionActionModeCallback = new ReadOnlySelectionCallback();
        }

        private void MakeEditable()
        {
            SetCursorVisible(true);
            CustomSelectionActionModeCallback = null;
        }

        /// <summary>
        /// Null until the first non-null editor is assigned; it is kept when the editor is later
        /// set to null.
        /// </summary>
        private FieldValueEditorInputTypeManager _inputTypeManager;

        /// <summary>
        /// Text writes, including those in UpdateTextBox, reach this override. A null text becomes
        /// an empty string. Once a manager exists, the write runs with filtering off, so an editor
        /// value is shown even if it contains characters the filter would strip from typed input.
        /// </summary>
        public override void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            if (_inputTypeManager == null)
            {
                base.SetText(text ?? new Java.Lang.String(""), type);
                return;
            }

            _inputTypeManager.ExecuteUnfiltered(() => base.SetText(text ?? new Java.Lang.String(""), type));
        }

        /// <summary>
        /// The flag makes any ValueChanged raised while the listener and filters change be ignored.
        /// The manager becomes the KeyListener and replaces any earlier manager in the filter list;
        /// other filters keep their order and the manager goes last.
        /// </summary>
        private void SetInputType(FieldValueEditorInputType inputType)
        {
            _valueEditorChangedProgrammatically = true;

            try
            {
                _inputTypeManager = FieldValueEditorInputTypeManager.Get(inputType);
                KeyListener = _inputTypeManager;
                SetFilters(GetFilters().Where(f => !(f is FieldValueEditorInputTypeManager))
                    .Concat(new IInputFilter[] { _inputTypeManager }).ToArray());
            }
            finally
            {
                _valueEditorChangedProgrammatically = false;
            }
        }

        /// <summary>
        /// Returning false from OnCreateActionMode stops the selection action mode from starting,
        /// so no cut, copy or paste menu appears for a read-only field.
        /// </summary>
        public class ReadOnlySelectionCallback : Object, ActionMode.ICallback
        {
            public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
            {
                return false;
            }

            public bool OnCreateActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }

            public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }

            public void OnDestroyActionMode(ActionMode mode)
            {
            }
        }

        /// <summary>
        /// Serves as the KeyListener, reporting the platform input type that selects the soft
        /// keyboard and delegating keys. It also serves as an InputFilter that drops disallowed
        /// characters and applies replacements. One instance is shared by all fields with the same
        /// cache key, so per-instance state such as the unfiltered flag is shared as well.
        /// </summary>
        class FieldValueEditorInputTypeManager : BaseKeyListener, IInputFilter
        {
            private InputTypes _nativeInputType;
            /// <summary>
            /// Null means any character is allowed.
            /// </summary>
            private string _allowedChars;
            private ISet<char> _allowedCharSet;
            /// <summary>
            /// True only while ExecuteUnfiltered runs its action.
            /// </summary>
            private bool _filteringDisabled;
            /// <summary>
            /// Maps a typed character to the text inserted in its place; null when no replacement
            /// has been set up.
            /// </summary>
            private IDictionary<char, string> _replacements;

            /// <summary>
            /// Cache keyed by culture name and input type, plus a suffix when the keyboard
            /// workaround applies.
            /// </summary>
            private static readonly Dictionary<string, FieldValueEditorInputTypeManager> Instances =
                new Dictionary<string, FieldValueEditorInputTypeManager>();

            /// <summary>
            /// For example, culture de-DE with DecimalNumber gives the key "de-DE_DecimalNumber",
            /// or "de-DE_DecimalNumber_S" when the keyboard check matches. The keyboard check runs
            /// on each call, but only for DecimalNumber. A change of current culture yields an
            /// instance built from that culture's number format.
            /// </summary>
            public static FieldValueEditorInputTypeManager Get(FieldValueEditorInputType inputType)
            {
                var culture = CultureInfo.CurrentCulture;
                var requiresDecimalSeparatorWorkaround = inputType == FieldValueEditorInputType.DecimalNumber &&
                    IsUsingSamsungKeyboard();
                var instanceKey = requiresDecimalSeparatorWorkaround
                    ? $"{culture.Name}_{inputType}_S"
                    : $"{culture.Name}_{inputType}";

                if (!Instances.TryGetValue(instanceKey, out var editorInputTypeWrapper))
                {
                    editorInputTypeWrapper = Create(inputType, requiresDecimalSeparatorWorkaround);
                    Instances[instanceKey] = editorInputTypeWrapper;
                }

                return editorInputTypeWrapper;
            }

            /// <summary>
            /// Text input has no character limits. WholeNumber allows the digits plus the culture's
            /// negative sign, and DecimalNumber also allows the group and decimal separators. Any
            /// other input type leaves the set null, which also allows every character.
            /// </summary>
            private static FieldValueEditorInputTypeManager Create(FieldValueEditorInputType inputType,
                bool requiresDecimalSeparatorWorkaround)
            {
                if (inputType == FieldValueEditorInputType.Text)
                {
                    return new FieldValueEditorInputTypeManager(inputType, null);
                }

                var numberFormat = CultureInfo.CurrentCulture.NumberFormat;

                string allowedChars = null;
                switch (inputType)
                {
                    case FieldValueEditorInputType.WholeNumber:
                        allowedChars = "0123456789" + numberFormat.NegativeSign;
                        break;
                    case FieldValueEditorInputType.DecimalNumber:
                        allowedChars = "0123456789" + numberFormat.NegativeSign + numberFormat.NumberGroupSeparator +
                                       numberFormat.NumberDecimalSeparator;
                        break;
                }

                var inputTypeManager = new FieldValueEditorInputTypeManager(inputType, allowedChars);
                // With the keyboard workaround, a culture whose group separator is "." gets a
                // typed "." turned into its decimal separator. For example, with "." for groups
                // and "," for decimals, typing "1.5" is inserted as "1,5".
                if (requiresDecimalSeparatorWorkaround && numberFormat.NumberGroupSeparator == "." &&
                    !string.IsNullOrEmpty(numberFormat.NumberDecimalSeparator))
                {
                    inputTypeManager.SetupReplacement('.', numberFormat.NumberDecimalSeparator);
                }

                return inputTypeManager;
            }

            /// <summary>
            /// Reads the default input method setting and compares it ordinally against two fixed
            /// identifiers; an unset setting gives false.
            /// </summary>
            private static bool IsUsingSamsungKeyboard()
            {
                var keyboard = Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver,
                    "default_input_method");
                return string.Equals(keyboard, "com.sec.android.inputmethod/.SamsungKeypad", StringComparison.Ordinal) ||
                       string.Equals(keyboard, "com.samsung.android.honeyboard/.service.HoneyBoardService", StringComparison.Ordinal);
            }

            private FieldValueEditorInputTypeManager(FieldValueEditorInputType inputType, string allowedChars)
            {
                SetupKeyListener(inputType);
                SetupInputFilter(allowedChars);
            }

            /// <summary>
            /// Reported to the framework as the field's input type, which picks the soft keyboard
            /// layout.
            /// </summary>
            public override InputTypes InputType => _nativeInputType;

            private void SetupKeyListener(FieldValueEditorInputType inputType)
            {
                _nativeInputType = ConvertInputType(inputType);
            }

            /// <summary>
            /// Whole numbers get a signed numeric keyboard, and decimals also allow a decimal
            /// point. Every other type maps to plain text without suggestions, the same as Setup.
            /// </summary>
            private static InputTypes ConvertInputType(FieldValueEditorInputType inputType)
            {
                switch (inputType)
                {
                    case FieldValueEditorInputType.WholeNumber:
                        return InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                    case FieldValueEditorInputType.DecimalNumber:
                        return InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
                    default:
                        return InputTypes.ClassText | InputTypes.TextFlagNoSuggestions;
                }
            }

            public override void ClearMetaKeyState(View view, IEditable content, MetaKeyStates states)
            {
            }

            /// <summary>
            /// A read-only field consumes the key without changing the text. Otherwise the key goes
            /// to a listener chosen for each event.
            /// </summary>
            public override bool OnKeyDown(View view, IEditable text, [GeneratedEnum] Keycode keyCode, KeyEvent e)
            {
                if (view is FieldValueEditText editText && editText.Readonly)
                {
                    return true;
                }

                return GetKeyListener(e).OnKeyDown(view, text, keyCode, e);
            }

            public override bool OnKeyOther(View view, IEditable text, KeyEvent e)
            {
                if (view is FieldValueEditText editText && editText.Readonly)
                {
                    return true;
                }

                return GetKeyListener(e).OnKeyOther(view, text, e);
            }

            public override bool OnKeyUp(View view, IEditable text, [GeneratedEnum] Keycode keyCode, KeyEvent e)
            {
                if (view is FieldValueEditText editText && editText.Readonly)
                {
                    return true;
                }

                return GetKeyListener(e).OnKeyUp(view, text, keyCode, e);
            }

            /// <summary>
            /// A numeric hardware key map gets the multi-tap listener without auto-text. Any other
            /// key map gets the QWERTY listener with auto-text. Neither capitalizes.
            /// </summary>
            private IKeyListener GetKeyListener(KeyEvent keyEvent)
            {
                if (keyEvent.KeyCharacterMap?.KeyboardType == KeyboardType.Numeric)
                {
                    return MultiTapKeyListener.GetInstance(false, TextKeyListener.Capitalize.None);
                }

                return QwertyKeyListener.GetInstance(true, TextKeyListener.Capitalize.None);
            }

            private bool AllowsAllChars => _allowedChars == null;

            private void SetupInputFilter(string allowedChars)
            {
                _allowedChars = allowedChars;
                if (_allowedChars != null)
                {
                    _allowedCharSet = new HashSet<char>(_allowedChars);
                }
            }

            private void SetupReplacement(char from, string to)
            {
                if (_replacements == null)
                {
                    _replacements = new Dictionary<char, string>();
                }

                _replacements[from] = to;
            }

            /// <summary>
            /// Runs the action with filtering off and restores filtering in the finally block, even
            /// if the action throws.
            /// </summary>
            public void ExecuteUnfiltered(Action action)
            {
                _filteringDisabled = true;
                try
                {
                    action?.Invoke();
                }
                finally
                {
                    _filteringDisabled = false;
                }
            }

            /// <summary>
            /// Follows the InputFilter convention: null keeps source[start..end) as it is, and any
            /// other return replaces it. Characters with a replacement are swapped, allowed ones
            /// are kept and others are dropped. With only digits allowed, typing "12a3" gives
            /// "123", while typing "45" returns null.
            /// </summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                if (_filteringDisabled || AllowsAllChars || end - start == 0)
                {
                    return null;
                }

                var result = string.Empty;
                // Stays true only while every character is kept unchanged; a replacement or a
                // dropped character sets it false and forces a new result.
                var filteringRequired = true;

                for (var i = start; i < end; i++)
                {
                    var sourceCharacter = source.CharAt(i);

                    if (_replacements != null && _replacements.TryGetValue(sourceCharacter, out var replacement))
                    {
                        result += replacement;
                        filteringRequired = false;
                        continue;
                    }

                    if (_allowedCharSet == null || _allowedCharSet.Contains(sourceCharacter))
                    {
                        result += sourceCharacter;
                        continue;
                    }

                    filteringRequired = false;
                }

                if (filteringRequired)
                {
                    return null;
                }

                // For a styled source, spans are copied from the source starting at start, over
                // the length of the new text.
                if (source is ISpanned sourceSpanned)
                {
                    var spannableString = new SpannableString(result);
                    TextUtils.CopySpansFrom(sourceSpanned, start, result.Length, null, spannableString, 0);
                    return spannableString;
                }

                return new Java.Lang.String(result);
            }
        }
    }
}
