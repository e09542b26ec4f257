/*
 * Wraps an Android DatePicker inflated from a layout and keeps it in step with a bindable
 * SelectedDate. User changes arrive through OnDateChanged and are written to SelectedDate. Values
 * set by binding or code go through the same setter, which pushes them back to the picker and
 * raises DateChanged.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(DatePickerViewModel))]
  public class DatePickerView : BindingOwnerFrameLayout, DatePicker.IOnDateChangedListener
  {
    public delegate void OnSelectedDateChanged(DateTime newValue);

    private DatePicker DatePicker { get; }

    private DateTime _selectedDate = DateTime.Now;

    public event OnSelectedDateChanged DateChanged;

    public DateTime SelectedDate
    {
      private get => _selectedDate;
      set
      {
        // Equal values stop here, so neither the picker nor DateChanged is touched when nothing
        // changed.
        if (_selectedDate == value) { return; }
        _selectedDate = value;
        SelectedDateChanged(value);
      }
    }

    public DatePickerView(Context context) : base(context)
    {

      Inflate(context, Resource.Layout.Widget_Internal_DatePicker, this);

      DatePicker = FindViewById<DatePicker>(Resource.Id.datePicker);

      // Android months run 0 to 11 while DateTime months run 1 to 12, so March (Month 3) is passed
      // as 2; OnDateChanged adds the 1 back.
      DatePicker.Init(SelectedDate.Year, SelectedDate.Month-1, SelectedDate.Day, this);
    }
    
    public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
    {
      // A date built here has a midnight time, unlike the initial DateTime.Now value, which
      // carries the time of day.
      SelectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
      BindingContext = new MvxBindingContext(viewModel);

      var bindingSet = this.CreateBindingSet<DatePickerView, DatePickerViewModel>();
      bindingSet.Bind(this).For(nameof(SelectedDate)).To(vm => vm.SelectedDate);

      bindingSet.Apply();
    }

    private void SelectedDateChanged(DateTime value)
    {
      DatePicker.UpdateDate(SelectedDate.Year, SelectedDate.Month-1, SelectedDate.Day);

      DateChanged?.Invoke(value);
    }
  }
}
