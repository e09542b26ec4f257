/*
 * Two-way binding between an EditText and an IValidatedValue<string>. Text typed into the view is
 * passed to ValidateAndSet; when it is not accepted, the view is rewritten with the value's input
 * form and the cursor is moved to the end. Changes on the value side rewrite the text. Two flags
 * mark which side is writing, so an update does not echo back through the other side's handler.
 */
using System;
using Android.Text;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Core.Framework.Common.Validation;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Android.Core.Views.Bindable
{
    public class EditTextValidatedStringTargetBinding : MvxAndroidTargetBinding  
    {
        private IValidatedValue<string> _validatedString;
        /// <summary>
        /// Set while this class writes EditText.Text, so the TextChanged event that results is not
        /// validated again.
        /// </summary>
        private bool _queryTextChangedProgrammatically;
        /// <summary>
        /// Set while ValidateAndSet runs, so a ValueChanged event it raises does not rewrite the
        /// text the user is typing.
        /// </summary>
        private bool _validatedValueChangedProgrammatically;

        public override Type TargetType => typeof(IValidatedValue<string>);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        private EditText View => Target as EditText;

        public EditTextValidatedStringTargetBinding(object target) : base(target)
        {
            // The view handler is attached once, here, while the value subscription is swapped on
            // each SetValueImpl.
            SubscribeToView();
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_validatedString != null)
                _validatedString.ValueChanged -= OnValidatedValueChanged;

            _validatedString = value as IValidatedValue<string>;

            if (_validatedString != null)
                _validatedString.ValueChanged += OnValidatedValueChanged;

            UpdateEditText();
        }

        private void UpdateEditText()
        {
            _queryTextChangedProgrammatically = true;
            // The finally block clears the flag even if setting the text throws; a flag left set
            // would make all later typing be ignored.
            try
            {
                var editText = View;
                if (editText != null)
                    editText.Text = _validatedString?.ToInputValue() ?? String.Empty;
            }
            finally
            {
                _queryTextChangedProgrammatically = false;
            }
        }

        private void OnValidatedValueChanged(object sender, EventArgs eventArgs)
        {
            if (_validatedValueChangedProgrammatically || _validatedString == null)
                return;

            UpdateEditText();
        }

        private void EditTextOnTextChanged(object sender, TextChangedEventArgs eventArgs)
        {
            EditText editText = View;

            if (_queryTextChangedProgrammatically || _validatedString == null || editText == null)
                return;

            _validatedValueChangedProgrammatically = true;
            try
            {
                var result = _validatedString.ValidateAndSet(editText.Text);
                // Example: if ValidateAndSet returns anything other than Accepted for "12a", the
                // field is reset to ToInputValue() of the stored value and the caret goes after
                // its last character.
                if (result != ValueValidationResult.Accepted)
                {
                    UpdateEditText();
                    editText.SetSelection(editText.Text.Length);
                }
            }
            finally
            {
                _validatedValueChangedProgrammatically = false;
            }
        }

        private void SubscribeToView()
        {
            var editText = View;
            if (editText != null)
                editText.TextChanged += EditTextOnTextChanged;
        }

        private void UnsubscribeFromView()
        {
            var editText = View;
            if (editText != null)
                editText.TextChanged -= EditTextOnTextChanged;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                UnsubscribeFromView();
                if (_validatedString != null)
                    _validatedString.ValueChanged -= OnValidatedValueChanged;
            }

            base.Dispose(isDisposing);
        }
    }
}
