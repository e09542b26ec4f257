/*
 * Holds the time chosen in the time picker popup and raises a change for each new value; the
 * date-time field view model reads SelectedTime when OK is pressed.
 */
using System;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class TimePickerViewModel : WidgetViewModel
    {
        private TimeSpan _selectedTime;

        public TimePickerViewModel(TimeSpan initialTime)
        {
            this.SelectedTime = initialTime;
        }

        public TimeSpan SelectedTime
        {
            get { return _selectedTime; }
            set
            {
                _selectedTime = value;
                this.OnPropertyChanged("SelectedTime");
            }
        }
    }
}
