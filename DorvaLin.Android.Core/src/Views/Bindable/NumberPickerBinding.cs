/*
 * Two-way binding of a NumberPicker's integer value: bound values are unboxed into Value, and the
 * picker's ValueChanged event reports NewVal back to the source.
 */
using System;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Views.Widget.Field.DateTimes;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Android.Core.Views.Bindable
{
    public class NumberPickerBinding : MvxAndroidTargetBinding
    {
        private NumberPicker NumberPickerView
        {
            get { return Target as NumberPicker; }
        }

        public override Type TargetType => typeof (int);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public NumberPickerBinding(NumberPicker target) : base(target)
        {
            // Subscribed in the constructor; with the typed parameter, a null picker throws here.
            target.ValueChanged += OnNumberChanged;
        }

        private void OnNumberChanged(object sender, NumberPicker.ValueChangeEventArgs e)
        {
            FireValueChanged(e.NewVal);
        }

        protected override void SetValueImpl(object target, object value)
        {
            // Unboxing requires a boxed int; a boxed long or a null throws.
            NumberPickerView.Value = (int) value;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                NumberPickerView.ValueChanged -= OnNumberChanged;
            }
            base.Dispose(isDisposing);
        }
    }
}
