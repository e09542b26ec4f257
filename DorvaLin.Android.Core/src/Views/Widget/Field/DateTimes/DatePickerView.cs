/*
 * Shows and edits a date with the platform date picker, keeping the picker and the SelectedDate
 * property in step both ways. A change from the picker goes through OnDateChanged into
 * SelectedDate. A change to SelectedDate, from code or from the binding made in SetBindings, is
 * written back to the picker and raised through DateChanged.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DatePicker = Android.Widget.DatePicker;

namespace DorvaLin.Android.Core.Views.Widget.Field.DateTimes
{
    [WidgetViewFor(typeof(DatePickerViewModel), FormState.View, FormStyle.Default)]
    public class DatePickerView : BindingOwnerFrameLayout, DatePicker.IOnDateChangedListener, IBindingOwnerWidgetView
    {
        /// <summary>
        /// Set as the picker's MinDate, which Android measures in milliseconds since the Unix
        /// epoch, so a date before 1970 is negative.
        /// </summary>
        private const long UNIX_TIMESTAMP_1900_1_1 = -2208988800000L;

        private DatePicker DatePicker {get;}

        public delegate void OnSelectedDateChanged(DateTime newValue);
        public event OnSelectedDateChanged DateChanged;

        public DateTime SelectedDate
        {
            private get => _selectedDate;
            set
            {
                // Ends the round trip: UpdateDate can report back through OnDateChanged with the
                // same date, and this check stops it there.
                if (_selectedDate == value)
                {
                    return;
                }

                _selectedDate = value;
                SelectedDateChanged(value);
            }
        }

        private DateTime _selectedDate = DateTime.Now;
        
        public DatePickerView(Context context) : base(context)
        {
            Inflate(context, Resource.Layout.Widget_Internal_DatePicker, this);
            DatePicker = FindViewById<DatePicker>(Resource.Id.datePicker);
            // Android months run from 0 and .NET months from 1, so March (3) is passed as 2; the
            // view itself is registered as the change listener.
            DatePicker.Init(SelectedDate.Year, SelectedDate.Month - 1,
                SelectedDate.Day, this);

            DatePicker.MinDate = UNIX_TIMESTAMP_1900_1_1;
        }

        public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Adds one to turn the picker's month back into a .NET month, so 11 becomes December
            // (12); the result has no time of day.
            SelectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);
            MvxFluentBindingDescriptionSet<DatePickerView, DatePickerViewModel> set =
                this.CreateBindingSet<DatePickerView, DatePickerViewModel>();
            
            set.Bind(this).For(nameof(SelectedDate)).To(vm => vm.SelectedDate);
            
            set.Apply();
        }

        private void SelectedDateChanged(DateTime value)
        {
            // The picker is updated before subscribers hear of the change.
            DatePicker.UpdateDate(SelectedDate.Year, SelectedDate.Month - 1,
                SelectedDate.Day);
            DateChanged?.Invoke(value);
        }
    }
}
