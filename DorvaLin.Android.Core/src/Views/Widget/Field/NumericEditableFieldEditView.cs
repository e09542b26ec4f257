/*
 * Base for editable numeric fields that keeps an EditText and the view model's Value in step
 * through two bindings sharing one converter. Typed text flows to the model one way to source, and
 * the model value comes back through ValidatedValue, whose setter decides whether to overwrite the
 * text. SetBindings installs the key listener and numeric keyboard from SignAllowed and
 * DecimalSeparatorAllowed, which subclasses may derive from the view model.
 */
using System;
using System.Linq.Expressions;
using Android.Content;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Converters;
using DorvaLin.Core.DSL.ViewModel.Validation;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    public abstract class NumericEditableFieldEditView<T, TViewModelType> : BaseDirectlyEditableFieldEditView
        <T, TViewModelType> where TViewModelType : FieldViewModel<T>
    {
        #region Members

        string _compareString;
        string _validatedValue;
        EditText _valueView;

        protected abstract bool SignAllowed { get; }
        protected abstract bool DecimalSeparatorAllowed { get; }

        protected abstract IFieldConverter<T> FieldConverter { get; }

        #endregion

        #region Constructor
        protected NumericEditableFieldEditView(Context context) : base(context)
        {
            // Cached once here, which relies on the base constructor having already built
            // ValueLabelContainerView.
            _valueView = ValueLabelContainerView.ValueView;
        }
        #endregion

        public override void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            base.SetBindings(viewModel);
            // Runs after the base bindings; the sign and decimal flags are read at this point, so
            // any state they depend on must already be set.
            SetUpValueInput();
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // The same converter instance serves both directions, so text parsed on input and text
            // produced for display agree.
            var converter = new ValidatedFieldMvxConverter(FieldConverter);

            set.Bind(this)
               .For(v => v.ValidatedValue)
               .To(vm => vm.Value)
               .WithConversion(converter)
               .TwoWay();

            set.Bind(ValueLabelContainerView.ValueView)
               .For(t => t.Text)
               .To(vm => vm.Value)
               .WithConversion(converter)
               .OneWayToSource();
        }

        void SetUpValueInput()
        {
            AcceptSignedIntegerOnly();
            ShowNumberKeyboardWhenFocused();
        }

        void AcceptSignedIntegerOnly()
        {
            ValueLabelContainerView.ValueView.KeyListener = new DigitsKeyListener(SignAllowed, DecimalSeparatorAllowed);
        }

        void ShowNumberKeyboardWhenFocused()
        {
            ValueLabelContainerView.SwitchToNumberInputType(SignAllowed, DecimalSeparatorAllowed);
        }

        #region IViewModelSink

        public string ValidatedValue
        {
            get
            {
                return _validatedValue;
            }

            set
            {
                _validatedValue = value;

                var viewHasFocus = _valueView.HasFocus;

                // Text is rewritten when the user isn't editing, when the value came from
                // elsewhere, or when it was cleared; otherwise the converted current text already
                // equals the new value, and the user's partial input and caret are left alone.
                if (!viewHasFocus || GotValueOutside() || string.IsNullOrEmpty(_validatedValue))
                {
                    _valueView.Text = _validatedValue;

                    if (viewHasFocus)
                    {
                        // The caret moves to the end of the new text; a null value gives position
                        // 0.
                        var start = _validatedValue?.Length ?? 0;
                        _valueView.SetSelection(start);
                    }
                }
            }
        }
        bool GotValueOutside()
        {
            // Round-trips the current text through FieldConverter and compares it, as a string,
            // with the new value; any difference means the change did not come from this text.
            return !FieldConverter.Convert(_valueView.Text).ToString().Equals(_validatedValue);
        }
        #endregion
    }
}
