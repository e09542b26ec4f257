/*
 * Holds a single date for a widget and raises a property-change notification for SelectedDate on
 * every set, including the one the constructor makes.
 */
using System;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class DatePickerViewModel : WidgetViewModel
    {
        private DateTime _selectedDate;

        public DatePickerViewModel(DateTime initialDate)
        {
            SelectedDate = initialDate;
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }
    }
}
