/*
 * Keeps an Android TimePicker and a SelectedTime value in step. When a binding or caller sets
 * SelectedTime, the setter pushes hour and minute into the picker and raises TimeChanged. When the
 * user moves the picker, OnTimeChanged writes the new value back through the same setter.
 */
using System;
using Android.Content;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(TimePickerViewModel))]
    public class TimePickerView : BindingOwnerFrameLayout, TimePicker.IOnTimeChangedListener, IBindingOwnerWidgetView
    {
        // Delegates

        public delegate void OnSelectedTimeChanged(TimeSpan newValue);


        // Events

        public event OnSelectedTimeChanged TimeChanged;


        // Data

        private TimeSpan _selectedTime;


        // Controls

        private TimePicker TimePicker { get; }


        // Public properties

        public TimeSpan SelectedTime
        {
            private get => _selectedTime;
            set
            {
                // The equality check ends any round trip: if setting the picker's hour and minute
                // calls OnTimeChanged with the value already stored, the setter returns without
                // acting again.
                if (_selectedTime == value)
                {
                    return;
                }
                _selectedTime = value;
                SelectedTimeChanged(value);
            }
        }


        // Constructor

        public TimePickerView(Context context) : base(context)
        {
            Inflate(context, Resource.Layout.Widget_Internal_TimePicker, this);
            TimePicker = FindViewById<TimePicker>(Resource.Id.timePicker);
            // The 24-hour mode follows the device's format setting at construction time.
            TimePicker.SetIs24HourView(Is24HourFormat(context));
            TimePicker.SetOnTimeChangedListener(this);
            // This runs after the listener is registered, so the picker starts at the current time
            // of day.
            SelectedTime = DateTime.Now.TimeOfDay;
        }


        // TimePicker.IOnTimeChangedListener

        public void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            // Seconds are always zero here, so 9:41 chosen in the picker becomes 09:41:00.
            SelectedTime = new TimeSpan(hourOfDay, minute, 0);
        }


        // IBindingOwnerWidgetView

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(dataContext: viewModel);
            var bindingSet = this.CreateBindingSet<TimePickerView, TimePickerViewModel>();
            bindingSet.Bind(this).For("SelectedTime").To(vm => vm.SelectedTime);
            bindingSet.Apply();
        }


        // private

        private void SelectedTimeChanged(TimeSpan value)
        {
            // Only the Hours and Minutes components are used, so a span of one day, two hours and
            // thirty minutes shows as 2:30.
            TimePicker.Hour = value.Hours;
            TimePicker.Minute = value.Minutes;
            // The event fires after the picker has been updated, and only when at least one
            // handler is attached.
            TimeChanged?.Invoke(value);
        }

        private static Java.Lang.Boolean Is24HourFormat(Context context)
        {
            // The .NET bool is boxed into a Java Boolean for SetIs24HourView.
            return Java.Lang.Boolean.ValueOf(DateFormat.Is24HourFormat(context));
        }
    }
}
