/*
 * Wraps an Android TimePicker so that a bindable SelectedTime property and the picker's hour and
 * minute stay in step. SelectedTime can be set by the binding or by the picker's own change
 * callback. Each new value is stored, its hours and minutes are pushed into the picker, and
 * TimeChanged is raised. The equality check in the setter ends the round trip once the values
 * match.
 */
using Android.Content;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Lang;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.Field.DateTimes
{
    [WidgetViewFor(typeof(TimePickerViewModel), FormState.Read, FormStyle.Default)]
    public class TimePickerView : BindingOwnerFrameLayout, TimePicker.IOnTimeChangedListener, IBindingOwnerWidgetView
    {
        public delegate void OnSelectedTimeChanged(System.TimeSpan newValue);

        private System.TimeSpan _selectedTime;
        private TimePicker TimePicker { get; }

        public event OnSelectedTimeChanged TimeChanged;

        public System.TimeSpan SelectedTime
        {
            private get => _selectedTime;
            set
            {
                // Equal values return early, so a callback that reports the time already stored
                // does not update the picker or raise TimeChanged again.
                if (_selectedTime == value) return;

                _selectedTime = value;
                SelectedTimeChanged(value);
            }
        }

        public TimePickerView(Context context) : base(context)
        {
            Inflate(context, Resource.Layout.Widget_Internal_TimePicker, this);
            TimePicker = FindViewById<TimePicker>(Resource.Id.timePicker);

            TimePicker.SetIs24HourView(Is24HourFormat(context));
            TimePicker.SetOnTimeChangedListener(this);

            // The starting value is the current time of day, which includes seconds and fractions,
            // while values from the picker always have zero seconds.
            SelectedTime = System.DateTime.Now.TimeOfDay;
        }

        public void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            // Builds a time with zero seconds; for example, an hour of 9 and a minute of 30 give
            // 09:30:00.
            SelectedTime = new System.TimeSpan(hourOfDay, minute, 0); 
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(viewModel);

            var set = this.CreateBindingSet<TimePickerView, TimePickerViewModel>();
            set.Bind(this)
                .For(nameof(SelectedTime))
                .To(vm => vm.SelectedTime);
            set.Apply();
        }

        private void SelectedTimeChanged(System.TimeSpan value)
        {
            TimePicker.Hour = value.Hours;
            TimePicker.Minute = value.Minutes;
            TimeChanged?.Invoke(value);
        }

        private static Boolean Is24HourFormat(Context context)
        {
            // Follows the device's 12- or 24-hour setting; Boolean here resolves to
            // Java.Lang.Boolean through the Java.Lang import.
            return Boolean.ValueOf(DateFormat.Is24HourFormat(context));
        }
    }
}
