/*
 * Answers per-diem lookups by year and country from the dictionaries of an ExpensesSettingsObject
 * passed in at construction. Each Try method builds the same text key from year and country,
 * returns whether that dictionary holds the key, and passes the stored value out.
 * SettingsForYearNotFound combines three of these lookups, and DefaultCountry and IsOtherOr2013
 * read the configured default country.
 */
using System;
using DorvaLin.Core.Base.Setting.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public class ExpensesPerDiemSettings : IExpensesPerDiemSettings
    {
        private readonly ExpensesSettingsObject _expensesSettingsObject;

        public ExpensesPerDiemSettings(ExpensesSettingsObject expensesSettingsObject)
        {
            _expensesSettingsObject = expensesSettingsObject;
        }

        /// <summary>
        /// A missing key returns false and leaves value at 0, which the calculator treats as no
        /// allowance.
        /// </summary>
        public bool TryGetExpensesOver8H(int year, string country, out decimal value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemExpensesOver8h.TryGetValue(key, out value);
        }

        public bool TryGetExpensesOver14H(int year, string country, out decimal value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemExpensesOver14h.TryGetValue(key, out value);
        }

        public bool TryGetExpensesOver24H(int year, string country, out decimal value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemExpensesOver24h.TryGetValue(key, out value);
        }

        /// <summary>
        /// Percent deductions are whole numbers, while the deduction methods further down return
        /// decimal amounts. Both kinds use the same year and country key.
        /// </summary>
        public bool TryGetDeductionBreakfastPercent(int year, string country, out int value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemDeductionBreakfastPercent.TryGetValue(key, out value);
        }

        public bool TryGetDeductionLunchPercent(int year, string country, out int value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemDeductionLunchPercent.TryGetValue(key, out value);
        }

        public bool TryGetDeductionDinnerPercent(int year, string country, out int value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemDeductionDinnerPercent.TryGetValue(key, out value);
        }

        public bool TryGetDeductionBreakfast(int year, string country, out decimal value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemDeductionBreakfast.TryGetValue(key, out value);
        }

        public bool TryGetDeductionLunch(int year, string country, out decimal value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemDeductionLunch.TryGetValue(key, out value);
        }

        public bool TryGetDeductionDinner(int year, string country, out decimal value)
        {
            var key = CreateCountryYearKey(year, country);
            return _expensesSettingsObject.PerDiemDeductionDinner.TryGetValue(key, out value);
        }

        public string DefaultCountry
        {
            get { return _expensesSettingsObject.DefaultCountry; }
        }

        /// <summary>
        /// True when any one of the 8-hour, 14-hour or 24-hour amounts is missing for the year and
        /// country. The meal deduction tables are not checked.
        /// </summary>
        public bool SettingsForYearNotFound(int year, string countryCode)
        {
            return !TryGetExpensesOver8H(year, countryCode, out _)
                   || !TryGetExpensesOver14H(year, countryCode, out _)
                   || !TryGetExpensesOver24H(year, countryCode, out _);
        }

        /// <summary>
        /// True for any year before 2014, or when the default country is anything other than "DE"
        /// compared ignoring case. A null default country also yields true.
        /// </summary>
        public bool IsOtherOr2013(int year)
        {
            return year < 2014 || !"DE".Equals(DefaultCountry, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Example: year 2015 and country "DE" give "2015_DE", and a null country gives "2015_".
        /// </summary>
        private string CreateCountryYearKey(int year, string country)
        {
            return year + "_" + country;
        }
    }
}
