/*
 * Two-way binding of a DatePickerView's selected date: SetValue writes the bound value into
 * SelectedDate, and the view's DateChanged event sends the new DateTime back to the source.
 */
using System;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using DorvaLin.Android.Core.Views.Widget.Field.DateTimes;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class DatePickerSelectedDateTargetBinding : MvxTargetBinding
    {
        private DatePickerView DatePickerView
        {
            get { return Target as DatePickerView; }
        }

        /// <summary>
        /// The strongly typed parameter lets the constructor subscribe without a cast; a null
        /// target throws on the subscription.
        /// </summary>
        public DatePickerSelectedDateTargetBinding(DatePickerView target)
            : base(target)
        {
            target.DateChanged += TargetOnDateChanged;
        }

        private void TargetOnDateChanged(DateTime newValue)
        {
            FireValueChanged(newValue);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                DatePickerView.DateChanged -= TargetOnDateChanged;
            }

            base.Dispose(isDisposing);
        }

        public override void SetValue(object value)
        {
            // Unboxes to DateTime, so the source value must be a DateTime; null throws
            // NullReferenceException and any other type throws InvalidCastException.
            DatePickerView.SelectedDate = (DateTime)value;
        }

        public override Type TargetType
        {
            get { return typeof(DatePickerViewModel); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }
    }
}
