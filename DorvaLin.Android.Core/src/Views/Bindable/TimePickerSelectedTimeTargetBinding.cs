/*
 * Binds a TimePickerView's selected time in both directions. View changes reach the binding
 * through the TimeChanged event subscribed in the constructor, and bound values are written back
 * to SelectedTime. Dispose removes the subscription.
 */
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using System;
using DorvaLin.Android.Core.Views.Widget.Field.DateTimes;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class TimePickerSelectedTimeTargetBinding : MvxTargetBinding
    {
        private TimePickerView TimePickerView => Target as TimePickerView;

        public TimePickerSelectedTimeTargetBinding(TimePickerView target) : base(target)
        {
            target.TimeChanged += TargetOnTimeChanged;
        }

        private void TargetOnTimeChanged(TimeSpan newValue)
        {
            // Passes the new TimeSpan up to the bound source.
            FireValueChanged(newValue);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                TimePickerView.TimeChanged -= TargetOnTimeChanged;
            }
            base.Dispose(isDisposing);
        }

        public override void SetValue(object value)
        {
            // The value must be a TimeSpan, because the cast unboxes it directly.
            TimePickerView.SelectedTime = (TimeSpan)value;
        }

        public override Type TargetType => typeof(TimePickerViewModel);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;
    }
}
