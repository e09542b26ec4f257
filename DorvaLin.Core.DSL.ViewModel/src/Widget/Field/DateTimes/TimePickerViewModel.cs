/*
 * Holds the time selected in a time picker popup, starting from the given initial time. It raises
 * a change notification on every set, even when the value is unchanged.
 */
using System;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes
{
    public class TimePickerViewModel : WidgetViewModel
    {
        private TimeSpan _selectedTime;

        public TimePickerViewModel(TimeSpan initialTime)
        {
            SelectedTime = initialTime;
        }

        public TimeSpan SelectedTime
        {
            get => _selectedTime;
            set
            {
                _selectedTime = value;
                OnPropertyChanged(nameof(SelectedTime));
            }
        }
    }
}
