/*
 * Edits a nullable date-time field whose custom field type makes it date-only, time-only or both,
 * and normalizes every value read or written through Value so a date-only field carries no time
 * and a time-only field sits on one fixed base date. DateValue and TimeValue split Value into its
 * two parts. Setting one part keeps the other, or takes the provider's current time or today when
 * the field is empty. The date and time commands open popups built from picker view models. Their
 * OK button writes the picker's selection back through DateValue or TimeValue, and their remove
 * button clears the date or zeroes the time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class DateTimeFieldViewModel : FieldViewModel<DateTime?>
    {
        private readonly IDateFormatter _dateFormatter;
        private readonly IDateTimeInfoProvider _dateProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// False only for a time-only field; any custom type other than Time or Date leaves both
        /// parts editable.
        /// </summary>
        public bool DateEditable
        {
            get { return !(this.FieldDefinition.CustomFieldType == CustomFieldType.Time); }
        }

        public bool TimeEditable
        {
            get { return !(this.FieldDefinition.CustomFieldType == CustomFieldType.Date); }
        }
        
        /// <summary>
        /// Each read builds a new command object that opens the date picker popup.
        /// </summary>
        public ICommand ShowDatePickerCommand
        {
            get
            {
                return new SimpleCommand(this.ShowDatePicker);
            }
        }

        public ICommand ShowTimePickerCommand
        {
            get
            {
                return new SimpleCommand(this.ShowTimePicker);
            }
        }
        public IList<FieldActionButtonViewModel> DateActionButtons { get; } = new List<FieldActionButtonViewModel>();
        public IList<FieldActionButtonViewModel> TimeActionButtons { get; } = new List<FieldActionButtonViewModel>();

        public DateTimeFieldViewModel(IDateFormatter dateFormatter,
            IDateTimeInfoProvider dateProvider,
            IDeviceInfoProvider deviceInfoProvider,
            IFeatureSet featureSet,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager)
            : base(featureSet)
        {
            // These buttons carry no action of their own; UpdateActionButtonStates enables them
            // only while the field is editable.
            this.DateActionButtons.Add(new FieldActionButtonViewModel("fieldaction_datepicker", null, ActionButtonType.AboveTheLine));
            this.TimeActionButtons.Add(new FieldActionButtonViewModel("fieldaction_timepicker", null, ActionButtonType.AboveTheLine));

            this._dateFormatter = dateFormatter;
            this._dateProvider = dateProvider;
            this._deviceInfoProvider = deviceInfoProvider;
            this._popupViewModelFactory = popupViewModelFactory;
            this._windowManager = windowManager;
        }

        /// <summary>
        /// Both directions pass through GetFormattedValue, so values read and stored follow the
        /// date-only or time-only rule even if the base holds a full date-time.
        /// </summary>
        public override DateTime? Value
        {
            get { return this.GetFormattedValue(base.Value); }
            set { base.Value = this.GetFormattedValue(value); }
        }

        /// <summary>
        /// Returns null for null, keeps only the date when time can't be edited, and moves the time
        /// of day onto a fixed base date when the date can't be edited; for example, 14:30 on any
        /// day becomes 14:30 on that base date in a time-only field.
        /// </summary>
        DateTime? GetFormattedValue(DateTime? value)
        {
            if (!value.HasValue)
            {
                return null;
            }

            DateTime dateTime = value.Value;

            if (!this.TimeEditable)
            {
                return dateTime.Date;
            }

            if (!this.DateEditable)
            {
                return new DateTime(1899, 12, 30) + dateTime.TimeOfDay;
            }

            return value;
        }

        public DateTime? DateValue
        {
            get
            {
                DateTime? value = this.Value;
                if (!value.HasValue)
                {
                    return null;
                }

                return value.GetValueOrDefault().Date;
            }
            // A null date clears the whole value, time included. Otherwise the existing time of
            // day is kept, or the provider's current time of day is used when there is none, and
            // the Value setter drops the time again for a date-only field.
            set
            {
                DateTime? date = value.HasValue ? value.GetValueOrDefault().Date : (DateTime?)null;
                TimeSpan time = this.TimeValue ?? this._dateProvider.TimeOfDay;
                this.Value = date.HasValue ? date.GetValueOrDefault() + time : (DateTime?)null;
            }
        }

        public TimeSpan? TimeValue
        {
            get
            {
                DateTime? value = this.Value;
                if (!value.HasValue)
                {
                    return null;
                }

                return value.GetValueOrDefault().TimeOfDay;
            }
            // Uses the existing date, or the provider's today when the field is empty; a null time
            // clears the whole value, not only the time.
            set
            {
                DateTime date = this.DateValue ?? this._dateProvider.Today;
                TimeSpan? time = value;
                this.Value = time.HasValue ? date + time.GetValueOrDefault() : (DateTime?)null;
            }
        }

        public string DateStringValue
        {
            get { return this._dateFormatter.FormatDateTime(this.Value, DateTimeFormatOption.LongDate, DateTimeFormatLength.Default, true); }
        }

        public string TimeStringValue
        {
            get { return this._dateFormatter.FormatDateTime(this.Value, DateTimeFormatOption.ShortTime | DateTimeFormatOption.Hour | DateTimeFormatOption.Minute, DateTimeFormatLength.Default, true); }
        }

        public CultureInfo FormatCulture
        {
            get { return this._deviceInfoProvider.FormatCulture; }
        }

        /// <summary>
        /// Every derived property is computed from Value, so all of them are raised again whenever
        /// it changes.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            this.OnPropertyChanged("TimeEditable");
            this.OnPropertyChanged("DateValue");
            this.OnPropertyChanged("TimeValue");
            this.OnPropertyChanged("DateStringValue");
            this.OnPropertyChanged("TimeStringValue");
        }

        protected override void UpdateActionButtonStates()
        {
            base.UpdateActionButtonStates();

            FieldInputState inputState = this.InputState;
            foreach (FieldActionButtonViewModel button in this.DateActionButtons)
            {
                button.Enabled = (inputState == FieldInputState.Editable);
            }

            foreach (FieldActionButtonViewModel button in this.TimeActionButtons)
            {
                button.Enabled = (inputState == FieldInputState.Editable);
            }
        }

        #region Popup logic
        private void ShowDatePicker()
        {
            // The picker starts at the current date, or at today when the field is empty.
            DatePickerViewModel datePickerViewModel = new DatePickerViewModel(this.DateValue ?? this._dateProvider.Today);
            IEnumerable<PopupButtonViewModel> buttons = this.CreatePopupButtons(() => this.ApplySelectedDate(datePickerViewModel), ResetDateValue);
            PopupViewModel popupViewModel = this.CreatePopupViewModel(this.GetFieldCaption(), buttons, datePickerViewModel);
            this._windowManager.ShowPopup(popupViewModel);
        }

        private void ShowTimePicker()
        {
            TimePickerViewModel timePickerViewModel = new TimePickerViewModel(this.TimeValue ?? this._dateProvider.Today.TimeOfDay);
            IEnumerable<PopupButtonViewModel> buttons = this.CreatePopupButtons(() => this.ApplySelectedTime(timePickerViewModel), this.ResetTimeValue);
            PopupViewModel popupViewModel = this.CreatePopupViewModel(this.GetFieldCaption(), buttons, timePickerViewModel);
            this._windowManager.ShowPopup(popupViewModel);
        }

        /// <summary>
        /// As an iterator this runs lazily, so Mandatory and the field name are checked when the
        /// popup enumerates the buttons, not when the picker method calls it. OK and close are
        /// always yielded; remove is left out for mandatory fields and for the start and end date
        /// fields.
        /// </summary>
        private IEnumerable<PopupButtonViewModel> CreatePopupButtons(Action applyAction, Action resetAction)
        {
            yield return new PopupActionButtonViewModel(Strings.DialogOkButtonText,
                PopupButtonType.Primary,
                applyAction,
                PopupClosingStrategy.ClosingPopup);

            yield return new PopupCloseButtonViewModel();

            if (!Mandatory && Field.FieldName != FieldNames.StartDt && Field.FieldName != FieldNames.EndDt)
            {
                yield return new PopupActionButtonViewModel(Strings.DialogRemoveButtonText,
                                                            PopupButtonType.Delete,
                                                            resetAction,
                                                            PopupClosingStrategy.ClosingPopup);
            }
        }

        private PopupViewModel CreatePopupViewModel(string title, IEnumerable<PopupButtonViewModel> buttons, WidgetViewModel viewModel)
        {
            return this._popupViewModelFactory.CreateFromWidget(viewModel, null, title, buttons);
        }

        private void ApplySelectedDate(DatePickerViewModel datePickerViewModel)
        {
            // Checked before the date is assigned, because the assignment fills the value and
            // would change the answer; as a result, the first date picked on an empty
            // date-and-time field opens the time picker right away.
            bool shouldShowTimePicker = this.ShouldShowTimePicker();

            this.DateValue = datePickerViewModel.SelectedDate;

            if (shouldShowTimePicker)
            {
                this.ShowTimePicker();
            }
        }

        private bool ShouldShowTimePicker()
        {
            return !this.HasValue && this.TimeEditable;
        }

        /// <summary>
        /// Removing from the date popup clears the date and the time together.
        /// </summary>
        private void ResetDateValue()
        {
            this.Value = null;
        }

        private void ApplySelectedTime(TimePickerViewModel timePickerViewModel)
        {
            this.TimeValue = timePickerViewModel.SelectedTime;
        }

        /// <summary>
        /// Removing from the time popup keeps the date and sets the time to midnight; on an empty
        /// field it does nothing, so no date is created.
        /// </summary>
        private void ResetTimeValue()
        {
            if (this.HasValue)
            {
                this.TimeValue = TimeSpan.Zero;
            }
        }
        #endregion
    }
}
