/*
 * Shows a date-time field as separate date and time parts, each edited through a popup picker.
 * When a field is attached, the view model gets a value accessor from the factory and routes every
 * value, format and editability property through it. Detaching or unloading releases the accessor,
 * after which values read as null, strings as empty and editability as true. Picker popups offer
 * OK, Close and, for non-mandatory removable fields, Remove. Picking a date on an empty field goes
 * straight on to the time picker.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes
{
    public class DateTimeFieldViewModel : FieldViewModel<DateTime?>
    {
        private readonly IDateTimeFieldWidgetValueAccessorFactory _dateTimeFieldWidgetValueAccessorFactory;
        private readonly IDateFormatter _dateFormatter;
        private readonly IDateTimeInfoProvider _dateProvider;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Null while no field is attached, and every property below checks for that.
        /// </summary>
        private IDateTimeFieldWidgetValueAccessor _accessor;

        public override DateTime? Value {
            get => _accessor?.DateTime;
            set {
                if (_accessor != null) {
                    _accessor.DateTime = value;
                }
            }
        }

        /// <summary>
        /// Setting the date keeps the current time, or uses the current time of day if the field is
        /// empty.
        /// </summary>
        public DateTime? DateValue {
            get => _accessor?.Date;
            set {
                if (_accessor != null) {
                    _accessor.Date = value;
                }
            }
        }

        public TimeSpan? TimeValue {
            get => _accessor?.Time;
            set {
                if (_accessor != null) {
                    _accessor.Time = value;
                }
            }
        }

        public bool DateEditable => _accessor?.DateEditable ?? true;

        public bool TimeEditable => _accessor?.TimeEditable ?? true;

        public override string StringValue => _accessor?.FormattedDateTime ?? string.Empty;

        public string DateStringValue => _accessor?.FormattedDate ?? string.Empty;

        public string TimeStringValue => _accessor?.FormattedTime ?? string.Empty;

        /// <summary>
        /// Each read builds a new command around the picker method.
        /// </summary>
        public ICommand ShowDatePickerCommand => new SimpleCommand(ShowDatePicker);

        public ICommand ShowTimePickerCommand => new SimpleCommand(ShowTimePicker);

        public IList<FieldActionButtonViewModel> DateActionButtons { get; } = new List<FieldActionButtonViewModel>();

        public IList<FieldActionButtonViewModel> TimeActionButtons { get; } = new List<FieldActionButtonViewModel>();

        public DateTimeFieldViewModel(IDateTimeFieldWidgetValueAccessorFactory dateTimeFieldWidgetValueAccessorFactory, 
                                      IDateFormatter dateFormatter, 
                                      IDateTimeInfoProvider dateProvider, 
                                      IPopupViewModelFactory popupViewModelFactory, 
                                      IWindowManager windowManager, 
                                      IMainThreadDispatcher mainThreadDispatcher,
                                      IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                      IImageProviders imageProviders,
                                      IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _dateTimeFieldWidgetValueAccessorFactory = dateTimeFieldWidgetValueAccessorFactory;
            _dateFormatter = dateFormatter;
            _dateProvider = dateProvider;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }

        public override void Initialize()
        {
            base.Initialize();

            // These buttons carry no command; they only mark the date and time areas, and
            // UpdateActionButtonStates keeps their Enabled state.
            DateActionButtons.Add(new FieldActionButtonViewModel("widget_fields_date", (Action) null, ActionButtonType.NextToTheLine));
            TimeActionButtons.Add(new FieldActionButtonViewModel("widget_fields_time", (Action) null, ActionButtonType.NextToTheLine));
        }

        protected override void OnFieldAttached()
        {
            base.OnFieldAttached();

            CreateAccessor();
        }

        protected override void OnFieldDetaching()
        {
            // The accessor is released before the base detach logic runs.
            UnloadAccessor();

            base.OnFieldDetaching();
        }

        private void CreateAccessor()
        {
            // Releasing any earlier accessor first keeps a reattached field from leaving an old
            // accessor subscribed.
            UnloadAccessor();

            _accessor = _dateTimeFieldWidgetValueAccessorFactory.Create(DataObject, Field);
            _accessor.Changed += OnAccessorChanged;
        }

        private void UnloadAccessor()
        {
            if (_accessor != null) {
                // Unsubscribing before Dispose stops the old accessor from calling back into this
                // view model.
                _accessor.Changed -= OnAccessorChanged;
                _accessor.Dispose();
            }

            _accessor = null;
        }

        private void OnAccessorChanged(object sender, EventArgs eventArgs)
        {
            // OnValueChanged raises the date and time part notifications; the lines after it cover
            // the combined value, its text and the editability flags.
            OnValueChanged();
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(StringValue));
            OnPropertyChanged(nameof(DateEditable));
            OnPropertyChanged(nameof(TimeEditable));
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            OnPropertyChanged(nameof(DateValue));
            OnPropertyChanged(nameof(TimeValue));
            OnPropertyChanged(nameof(DateStringValue));
            OnPropertyChanged(nameof(TimeStringValue));
        }

        protected override void UpdateActionButtonStates()
        {
            base.UpdateActionButtonStates();

            var inputState = InputState;

            foreach (var dateActionButton in DateActionButtons) {
                // Both sets of buttons are enabled only when the input state is Editable, and any
                // other state disables them.
                dateActionButton.Enabled = inputState == FieldInputState.Editable;
            }

            foreach (var timeActionButton in TimeActionButtons) {
                timeActionButton.Enabled = inputState == FieldInputState.Editable;
            }
        }

        private void ShowDatePicker()
        {
            if (Field == null || !DateEditable) {
                return;
            }

            // An empty field opens the picker on today's date.
            var datePickerViewModel = new DatePickerViewModel(DateValue ?? _dateProvider.Today);

            var buttons = CreatePopupButtons(() => SetPickedDate(datePickerViewModel), ClearDate);

            var popup = CreatePopupViewModel(GetFieldCaption(), buttons, datePickerViewModel);

            _windowManager.ShowPopup(popup);
        }

        private void ShowTimePicker()
        {
            if (Field == null || !TimeEditable) {
                return;
            }

            // An empty field opens the picker at the current time of day.
            var timePickerViewModel = new TimePickerViewModel(TimeValue ?? _dateProvider.TimeOfDay);

            var buttons = CreatePopupButtons(() => SetPickedTime(timePickerViewModel), ClearTime);

            var popup = CreatePopupViewModel(GetFieldCaption(), buttons, timePickerViewModel);

            _windowManager.ShowPopup(popup);
        }
        
        private IEnumerable<DialogPopupButton> CreatePopupButtons(Action setAction, Action clearAction)
        {
            // The iterator is lazy, so Mandatory and ValueRemovable are read when the popup
            // enumerates the buttons, not when this method is called.
            yield return new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, setAction, PopupClosingStrategy.CloseAfterAction);

            yield return new DialogPopupCloseButton();

            // With no accessor the Remove button is allowed; otherwise the accessor decides, so a
            // StartDt field never offers it.
            if (!Mandatory && (_accessor?.ValueRemovable ?? true))
            {
                yield return new DialogPopupActionButton(Strings.DialogRemoveButtonText, DialogPopupButtonType.Negative, clearAction, PopupClosingStrategy.CloseAfterAction);
            }
        }

        private PopupViewModel CreatePopupViewModel(string title, IEnumerable<DialogPopupButton> buttons, WidgetViewModel pickerViewModel)
        {
            return _popupViewModelFactory.CreateFromWidget(pickerViewModel, null, title, buttons);
        }

        private void SetPickedDate(DatePickerViewModel datePickerViewModel)
        {
            // HasValue must be read before the date is set. Setting the date makes the field
            // non-empty, so a later check would never open the chained time picker.
            var showTimePickerAfterSet = !HasValue && TimeEditable;
            
            DateValue = datePickerViewModel.SelectedDate;

            if (showTimePickerAfterSet) {
                ShowTimePicker();
            }
        }

        private void ClearDate()
        {
            // Clearing the date clears the whole value, time included.
            Value = null;
        }

        private void SetPickedTime(TimePickerViewModel timePickerViewModel)
        {
            // Keeps the stored date, or uses today if the field is empty.
            TimeValue = timePickerViewModel.SelectedTime;
        }

        private void ClearTime()
        {
            // Setting TimeValue to null would null the combined value, so clearing the time resets
            // it to midnight instead. An empty field is left untouched.
            if (HasValue) {
                TimeValue = TimeSpan.Zero;
            }
        }

        public override void OnUnload()
        {
            // The accessor is released before the base unload so its Changed subscription is
            // dropped.
            UnloadAccessor();

            base.OnUnload();
        }
    }
}
