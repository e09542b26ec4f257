/*
 * Keeps per-diem expense records consistent while they are edited, and blocks saving them when
 * required data is missing. When a record is set, a per-diem record gets handlers on its date,
 * country, meal and flag fields. A new record of another type gets a handler on the expense type
 * field, which attaches those handlers once the type becomes per diem. Every unbatched field
 * change re-derives the overnight flag and then, unless manual calculation is on, asks one of two
 * calculators for gross and net amounts and writes them to the catering allowance and internal sum
 * fields. Before save, per-diem records must carry a user name, a user ID and a country, and
 * settings must exist for the trip year unless the record is calculated manually.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    /// <summary>
    /// The data object and its field references are stored in instance fields by OnDataObjectSet
    /// and read later by every handler, so each handler works on the record most recently set.
    /// </summary>
    [CoreDataObjectListener("ITDSPESEN", EditingOnly = true)]
    public class ExpensesPerDiemConsistencyCheckListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// GetCountryCode returns these in place of an ISO code when the country text contains the
        /// Paris or Geneva area name, and they reach the calculators as the country argument.
        /// </summary>
        private const string ISO_COUNTRY_PARIS = "Paris";
        private const string ISO_COUNTRY_GENF = "Genf";

        private readonly ICountryRepository _countryRepository;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Cached by RegisterToPerDiemExpenseFields and null until then; RecalculateExpenses and
        /// the meal-count helpers read them without null checks, so those methods may only run
        /// after registration.
        /// </summary>
        private ICoreField _countDinnerField;
        private ICoreField _countBreakfastField;
        private ICoreField _countLunchField;

        private ICoreField _startDateField;
        private ICoreField _endDateField;
        private ICoreField _overnightStayField;
        private ICoreField _countryField;
        private ICoreField _calculatedManuallyField;
        private ICoreField _legacyField;
        private ICoreField _breakfastArrivalField;
        private ICoreField _breakfastDepartureField;
        private ICoreField _lunchArrivalField;
        private ICoreField _lunchDepartureField;
        private ICoreField _dinnerArrivalField;
        private ICoreField _dinnerDepartureField;
        private ICoreField _cateringAllowanceField;
        private ICoreField _internalSumField;

        /// <summary>
        /// In the public constructor both calculators are built over this same settings object; it
        /// is also read directly for the default-country check, the year check and save validation.
        /// </summary>
        private readonly IExpensesPerDiemSettings _settings;
        /// <summary>
        /// Calculate uses the X11 calculator for non-legacy records when the default country is DE,
        /// and the Other calculator otherwise.
        /// </summary>
        private readonly ExpensesPerDiemCalculator _expensesPerDiemCalculatorX11;
        private readonly ExpensesPerDiemCalculator _expensesPerDiemCalculatorOther;
        private ICoreDataObject _coreDataObject;

        /// <summary>
        /// Year and country of the last missing-settings warning, so the same pair is not announced
        /// again on every recalculation; both stay null until the first warning.
        /// </summary>
        private int? noSettingAvailableForYear;
        private string noSettingAvailableForCountry;

        /// <summary>
        /// Wraps the session's expense settings and builds both calculators over that one settings
        /// instance.
        /// </summary>
        public ExpensesPerDiemConsistencyCheckListener(ICountryRepository countryRepository, ISession session, IWindowManager windowManager)
        {
            _countryRepository = countryRepository;
            _windowManager = windowManager;
            _settings = new ExpensesPerDiemSettings(session.Settings.Expenses);
            _expensesPerDiemCalculatorX11 = new ExpensesPerDiemCalculatorX11(_settings);
            _expensesPerDiemCalculatorOther = new ExpensesPerDiemCalculatorOther(_settings);
        }

        /// <summary>
        /// Takes the settings and both calculators ready-made instead of deriving them from a
        /// session.
        /// </summary>
        internal ExpensesPerDiemConsistencyCheckListener(ICountryRepository countryRepository, IWindowManager windowManager, IExpensesPerDiemSettings expensesPerDiemSettings, ExpensesPerDiemCalculator calculatorX11, ExpensesPerDiemCalculator calculatorOther)
        {
            _countryRepository = countryRepository;
            _windowManager = windowManager;
            _settings = expensesPerDiemSettings;
            _expensesPerDiemCalculatorX11 = calculatorX11;
            _expensesPerDiemCalculatorOther = calculatorOther;
        }

        /// <summary>
        /// Registration must come before RecalculateExpenses because the recalculation reads the
        /// cached fields. An existing record that is not per diem gets no handlers at all; only new
        /// records can still become per diem through the type field.
        /// </summary>
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            base.OnDataObjectSet(coreDataObject);
            _coreDataObject = coreDataObject;

            if (IsPerDiemExpenseDataObject(coreDataObject))
            {
                RegisterToPerDiemExpenseFields(coreDataObject);
                RecalculateExpenses();
                SetInitialFieldValues();
            }
            else if (coreDataObject.IsNew)
            {
                RegisterToExpenseTypeField(coreDataObject);
            }
        }

        /// <summary>
        /// Every field gets the same handler, so a change to any of them triggers a full
        /// recalculation. UnregisterFromPerDiemExpenseFields must mirror this list exactly, so a
        /// field added here must also be removed there.
        /// </summary>
        private void RegisterToPerDiemExpenseFields(ICoreDataObject coreDataObject)
        {
            _calculatedManuallyField = coreDataObject[FieldNames.Expenses.CalculateManually];
            _calculatedManuallyField.ValueChanged += FieldValueChanged;

            _countDinnerField = coreDataObject[FieldNames.Expenses.CountDinner];
            _countDinnerField.ValueChanged += FieldValueChanged;

            _countBreakfastField = coreDataObject[FieldNames.Expenses.CountBreakfast];
            _countBreakfastField.ValueChanged += FieldValueChanged;

            _countLunchField = coreDataObject[FieldNames.Expenses.CountLunch];
            _countLunchField.ValueChanged += FieldValueChanged;

            _startDateField = coreDataObject[FieldNames.Expenses.Start];
            _startDateField.ValueChanged += FieldValueChanged;

            _endDateField = coreDataObject[FieldNames.Expenses.End];
            _endDateField.ValueChanged += FieldValueChanged;

            _overnightStayField = coreDataObject[FieldNames.Expenses.OvernightStay];
            _overnightStayField.ValueChanged += FieldValueChanged;

            _countryField = coreDataObject[FieldNames.Expenses.Country];
            _countryField.ValueChanged += FieldValueChanged;

            _legacyField = coreDataObject[FieldNames.Expenses.GwLegacy];
            _legacyField.ValueChanged += FieldValueChanged;

            _breakfastArrivalField = coreDataObject[FieldNames.Expenses.BreakfastArrival];
            _breakfastArrivalField.ValueChanged += FieldValueChanged;

            _breakfastDepartureField = coreDataObject[FieldNames.Expenses.BreakfastDeparture];
            _breakfastDepartureField.ValueChanged += FieldValueChanged;

            _lunchArrivalField = coreDataObject[FieldNames.Expenses.LunchArrival];
            _lunchArrivalField.ValueChanged += FieldValueChanged;

            _lunchDepartureField = coreDataObject[FieldNames.Expenses.LunchDeparture];
            _lunchDepartureField.ValueChanged += FieldValueChanged;

            _dinnerArrivalField = coreDataObject[FieldNames.Expenses.DinnerArrival];
            _dinnerArrivalField.ValueChanged += FieldValueChanged;

            _dinnerDepartureField = coreDataObject[FieldNames.Expenses.DinnerDeparture];
            _dinnerDepartureField.ValueChanged += FieldValueChanged;

            _cateringAllowanceField = coreDataObject[FieldNames.Expenses.CateringAllowance];
            _cateringAllowanceField.ValueChanged += FieldValueChanged;

            _internalSumField = coreDataObject[FieldNames.Expenses.InternalSum];
            _internalSumField.ValueChanged += FieldValueChanged;
        }

        private void UnregisterFromPerDiemExpenseFields()
        {
            // All field references are assigned together during registration, so a null
            // manual-calculation field means nothing is registered yet and there is nothing to
            // detach.
            if (_calculatedManuallyField == null)
            {
                return;
            }

            _calculatedManuallyField.ValueChanged -= FieldValueChanged;
            _countDinnerField.ValueChanged -= FieldValueChanged;
            _countBreakfastField.ValueChanged -= FieldValueChanged;
            _countLunchField.ValueChanged -= FieldValueChanged;
            _startDateField.ValueChanged -= FieldValueChanged;
            _endDateField.ValueChanged -= FieldValueChanged;
            _overnightStayField.ValueChanged -= FieldValueChanged;
            _countryField.ValueChanged -= FieldValueChanged;
            _legacyField.ValueChanged -= FieldValueChanged;
            _breakfastArrivalField.ValueChanged -= FieldValueChanged;
            _breakfastDepartureField.ValueChanged -= FieldValueChanged;
            _lunchArrivalField.ValueChanged -= FieldValueChanged;
            _lunchDepartureField.ValueChanged -= FieldValueChanged;
            _dinnerArrivalField.ValueChanged -= FieldValueChanged;
            _dinnerDepartureField.ValueChanged -= FieldValueChanged;
            _cateringAllowanceField.ValueChanged -= FieldValueChanged;
            _internalSumField.ValueChanged -= FieldValueChanged;
        }

        /// <summary>
        /// This handler is not removed by the listener, so the type can switch back and forth and
        /// each switch runs ExpenseTypeChanged.
        /// </summary>
        private void RegisterToExpenseTypeField(ICoreDataObject coreDataObject)
        {
            ICoreField expensesTypeField = coreDataObject[FieldNames.Expenses.ExpensesType];
            expensesTypeField.ValueChanged += ExpenseTypeChanged;
        }

        private void ExpenseTypeChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The per-diem field handlers are detached first; switching to any other type leaves
            // them detached.
            UnregisterFromPerDiemExpenseFields();
            if (!IsPerDiemExpenseDataObject(_coreDataObject))
            {
                return;
            }

            // Because handlers were detached above, re-registering here leaves exactly one
            // subscription per field even after repeated switches to per diem.
            RegisterToPerDiemExpenseFields(_coreDataObject);
            RecalculateExpenses();
            SetInitialFieldValues();
        }

        private void FieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The cast throws InvalidCastException if a field raises plain ValueChangedEventArgs.
            // Batched notifications are skipped; the listener writes its own results inside
            // BatchChange.
            var args = (CoreDataObjectFieldValuesChangedEventArgs)eventArgs;
            if (args.Batched)
            {
                return;
            }

            RecalculateExpenses();
        }

        /// <summary>
        /// Runs in two stages: it first keeps the overnight flag in line with the dates, then
        /// recomputes the amounts from the current field values and writes the gross and net
        /// results back.
        /// </summary>
        private void RecalculateExpenses()
        {
            var country = _countryField.GetValue<string>();
            DateTime? startDt = _startDateField.GetValue<DateTime?>();
            DateTime? endDt = _endDateField.GetValue<DateTime?>();

            // A null manual flag counts as automatic calculation.
            bool calculatedManually = _calculatedManuallyField.GetValue<bool?>() == true;

            // The overnight flag is derived only in automatic mode, with both dates set, and
            // outside the German next-day case that IsOvernightStayEnabled detects; in that case
            // the user's own value is kept.
            if (!calculatedManually && !IsOvernightStayEnabled() && startDt.HasValue && endDt.HasValue)
            {
                _coreDataObject.BatchChange(() =>
                {
                    // The flag is true only when the end is more than a full 24 hours after the
                    // start. Example: start 1 Mar 08:00 gives a limit of 2 Mar 08:00, so an end at
                    // 2 Mar 09:00 sets true and an end at 2 Mar 07:00 sets false.
                    bool overnight = endDt.Value > startDt.Value.AddDays(1);

                    // Comparing with the nullable value means a null stored flag is always
                    // overwritten with the derived bool.
                    if (overnight != _overnightStayField.GetValue<bool?>())
                    {
                        _overnightStayField.SetValue(overnight);
                    }
                });
            }

            // Skip if auto calc disabled or no country to calc with
            if (calculatedManually || country == null)
            {
                return;
            }

            // Empty counts and flags are treated as 0 and false for the calculation.
            int countBreakfast = _countBreakfastField.GetValue<int?>() ?? default(int);
            int countLunch = _countLunchField.GetValue<int?>() ?? default(int);
            int countDinner = _countDinnerField.GetValue<int?>() ?? default(int);
            bool stayOvernight = _overnightStayField.GetValue<bool?>() ?? default(bool);
            bool legacy = _legacyField.GetValue<bool?>() ?? default(bool);
            bool breakfastArrival = _breakfastArrivalField.GetValue<bool?>() ?? default(bool);
            bool breakfastDeparture = _breakfastDepartureField.GetValue<bool?>() ?? default(bool);
            bool lunchArrival = _lunchArrivalField.GetValue<bool?>() ?? default(bool);
            bool lunchDeparture = _lunchDepartureField.GetValue<bool?>() ?? default(bool);
            bool dinnerArrival = _dinnerArrivalField.GetValue<bool?>() ?? default(bool);
            bool dinnerDeparture = _dinnerDepartureField.GetValue<bool?>() ?? default(bool);

            // The country is passed as an ISO code or as one of the Paris/Genf constants; the
            // overnight value read above already includes any change made in the first stage.
            var calculation = Calculate(startDt, endDt, stayOvernight, countBreakfast, countLunch, countDinner, GetCountryCode(country), legacy, breakfastArrival, breakfastDeparture, lunchArrival, lunchDeparture, dinnerArrival, dinnerDeparture);

            // SettingsNotFound raises a warning, keyed by the start year and the country text as
            // entered.
            if (calculation?.SettingsNotFound == true && startDt.HasValue)
            {
                ShowNoExpensesSettingsAvailableMessageAsync(startDt.Value.Year, country);
            }

            // A null calculation, for example when a date is missing, clears both amount fields.
            // Both are written in one batch.
            _coreDataObject.BatchChange(() =>
            {
                _cateringAllowanceField.SetValue(calculation?.Gross);
                _internalSumField.SetValue(calculation?.Net);
            });
        }

        /// <summary>
        /// Returns null when either date or the country code is missing. Otherwise it picks a
        /// calculator by the legacy flag, the default country and the year.
        /// </summary>
        private ExpensesPerDiemCalculator.Result Calculate(DateTime? start, DateTime? end, bool stayOvernight, int countBreakfast, int countLunch, int countDinner, string country, bool legacy, bool breakfastArrival, bool breakfastDeparture, bool lunchArrival, bool lunchDeparture, bool dinnerArrival, bool dinnerDeparture)
        {
            if (!start.HasValue || !end.HasValue || string.IsNullOrEmpty(country))
            {
                return null;
            }

            // The year comes from the start date, so a trip that runs over New Year is calculated
            // with the start year's settings.
            int year = start.Value.Year;

            // The check uses the configured default country, not the trip country, and compares it
            // to DE ignoring case.
            if (!legacy && "DE".Equals(GetCountryCode(_settings.DefaultCountry), StringComparison.OrdinalIgnoreCase))
            {
                return _expensesPerDiemCalculatorX11.Calculate(start.Value, end.Value, countBreakfast, countLunch, countDinner, breakfastArrival, breakfastDeparture, lunchArrival, lunchDeparture, dinnerArrival, dinnerDeparture, stayOvernight, year, country);
            }

            if (_settings.IsOtherOr2013(year))
            {
                return _expensesPerDiemCalculatorOther.Calculate(start.Value, end.Value, countBreakfast, countLunch, countDinner, breakfastArrival, breakfastDeparture, lunchArrival, lunchDeparture, dinnerArrival, dinnerDeparture, stayOvernight, year, country);
            }
            else
            {
                // Years that IsOtherOr2013 rejects give zero amounts with the flag argument set to
                // true.
                return new ExpensesPerDiemCalculator.Result(0, 0, true);
            }
        }

        /// <summary>
        /// Returns true only for a German trip whose end falls on the next calendar day at a time
        /// other than midnight. Example: start 1 Mar 10:00 with end 2 Mar 06:00 gives true, while
        /// end 2 Mar 00:00 or end 3 Mar 06:00 gives false.
        /// </summary>
        private bool IsOvernightStayEnabled()
        {
            DateTime? start = _startDateField.GetValue<DateTime?>();
            DateTime? end = _endDateField.GetValue<DateTime?>();
            string country = _countryField.GetValue<string>();

            if (!start.HasValue || !end.HasValue || string.IsNullOrEmpty(country))
            {
                return false;
            }

            // Unlike the default-country check in Calculate, this comparison is case-sensitive.
            bool germany = "DE".Equals(GetCountryCode(country));

            bool endIsOneDayLater = end.Value.Date == start.Value.Date.AddDays(1);
            bool endIsAfterMidnight = !DateTimeUtils.IsAtMidnight(end.Value);

            return germany && endIsOneDayLater && endIsAfterMidnight;
        }

        private void ShowNoExpensesSettingsAvailableMessageAsync(int year, string country)
        {
            // The warning is suppressed only when both the year and the country match the last
            // warning; a change of either resets the pair and warns again.
            if (noSettingAvailableForYear == year && noSettingAvailableForCountry != null && noSettingAvailableForCountry == country)
            {
                return;
            }

            noSettingAvailableForYear = year;
            noSettingAvailableForCountry = country;

            // The message text carries only the year, even though repetition is also tracked per
            // country.
            var notification = new NotificationViewModel(string.Format(Strings.ErrorMessageExpensesPerDiemNoSettingsForYear, year), "notification_icon_warning", null);
            _windowManager.ShowNotification(notification);
        }

        /// <summary>
        /// The checks run only for per-diem records, after the base hook. A SaveValidationException
        /// from either check propagates out of this method.
        /// </summary>
        public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            await base.OnBeforeSave(coreDataObject);

            if (IsPerDiemExpenseDataObject(coreDataObject))
            {
                CheckMandatoryFields(coreDataObject);
                CheckAutomatedCalculation(coreDataObject);
            }
        }

        private void CheckMandatoryFields(ICoreDataObject coreDataObject)
        {
            string userName = coreDataObject[FieldNames.Expenses.ItdUserName].GetValue<string>();
            if (string.IsNullOrEmpty(userName))
            {
                throw new SaveValidationException(Strings.ErrorMessageEmptyUserName);
            }

            // The user ID is checked separately from the name, so a record with a name but no ID
            // is still rejected.
            GUID userId = coreDataObject[FieldNames.Expenses.ItdUserId].GetValue<GUID>();
            if (userId == null)
            {
                throw new SaveValidationException(Strings.ErrorMessageEmptyUserId);
            }
        }


        private void CheckAutomatedCalculation(ICoreDataObject coreDataObject)
        {
            string country = coreDataObject[FieldNames.Expenses.Country].GetValue<string>();
            if (string.IsNullOrEmpty(country))
            {
                throw new SaveValidationException(Strings.ErrorMessageEmptyCountry);
            }

            DateTime? startDt = coreDataObject[FieldNames.Expenses.Start].GetValue<DateTime?>();
            // Without a start date the current year is validated instead.
            int year = DateTime.Now.Year;
            if (startDt.HasValue)
            {
                year = startDt.Value.Year;
            }

            bool calculatedManually = coreDataObject[FieldNames.Expenses.CalculateManually].GetValue<bool?>() == true;

            // Manual calculation needs no settings, so the year check is skipped for it.
            if (!calculatedManually)
            {
                if (_settings.SettingsForYearNotFound(year, GetCountryCode(country)))
                {
                    throw new SaveValidationException(string.Format(Strings.ErrorMessageExpensesPerDiemNoSettingsForYear, year));
                }
            }
        }

        /// <summary>
        /// Writes the three computed meal counts in one batch. It is called only when per-diem
        /// handlers are attached, so later field edits do not refresh these counts here.
        /// </summary>
        private void SetInitialFieldValues()
        {
            _coreDataObject.BatchChange(() =>
            {
                SetInitialBreakfastCount();
                SetInitialLunchCount();
                SetInitialDinnerCount();
            });
        }

        private void SetInitialBreakfastCount()
        {
            int count = _countBreakfastField.GetValue<int?>() ?? default(int);
            bool arrivalMeal = _breakfastArrivalField.GetValue<bool?>() ?? default(bool);
            bool departureMeal = _breakfastDepartureField.GetValue<bool?>() ?? default(bool);
            int countBreakfast = GetIntermediateMealCount(count, arrivalMeal, departureMeal);
            _coreDataObject[FieldNames.Expenses.CountBreakfastComputed].SetValue(countBreakfast);
        }

        private void SetInitialLunchCount()
        {
            int count = _countLunchField.GetValue<int?>() ?? default(int);
            bool arrivalMeal = _lunchArrivalField.GetValue<bool?>() ?? default(bool);
            bool departureMeal = _lunchDepartureField.GetValue<bool?>() ?? default(bool);
            int countLunch = GetIntermediateMealCount(count, arrivalMeal, departureMeal);
            _coreDataObject[FieldNames.Expenses.CountLunchComputed].SetValue(countLunch);
        }

        private void SetInitialDinnerCount()
        {
            int count = _countDinnerField.GetValue<int?>() ?? default(int);
            bool arrivalMeal = _dinnerArrivalField.GetValue<bool?>() ?? default(bool);
            bool departureMeal = _dinnerDepartureField.GetValue<bool?>() ?? default(bool);
            int countDinner = GetIntermediateMealCount(count, arrivalMeal, departureMeal);
            _coreDataObject[FieldNames.Expenses.CountDinnerComputed].SetValue(countDinner);
        }

        /// <summary>
        /// Removes the arrival and departure meals from the total, with a floor of zero. Example: 3
        /// breakfasts with both flags set gives 1, and 1 breakfast with both flags gives max(-1, 0)
        /// = 0.
        /// </summary>
        private int GetIntermediateMealCount(int count, bool arrivalMeal, bool departureMeal)
        {
            return Math.Max(count - (arrivalMeal ? 1 : 0) - (departureMeal ? 1 : 0), 0);
        }

        private bool IsPerDiemExpenseDataObject(ICoreDataObject coreDataObject)
        {
            // Both the type-switch path and the save checks depend on this single test.
            return ExpensesUtilGw.GetExpensesTypeFromCoreDataObject(coreDataObject) == ExpensesType.PerDiem;
        }

        /// <summary>
        /// A repository hit returns its ISO code without the area checks. Otherwise the text is
        /// searched, ignoring case, for the Paris and then the Geneva area names, so Geneva wins
        /// when both appear. When nothing matches, the value left by the failed lookup is returned.
        /// </summary>
        private string GetCountryCode(string country)
        {
            string countryCode;
            if (!_countryRepository.TryGetIsoCodeFromCountryName(country, out countryCode))
            {
                if (country.IndexOf(Strings.ExpensesNonIsoCodeAreaParis, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    countryCode = ISO_COUNTRY_PARIS;
                }

                if (country.IndexOf(Strings.ExpensesNonIsoCodeAreaGeneva, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    countryCode = ISO_COUNTRY_GENF;
                }
            }

            return countryCode;
        }
    }
}
