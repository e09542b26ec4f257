/*
 * Declares per-diem settings looked up by year and country: decimal expense values for over 8, 14
 * and 24 hours, and breakfast, lunch and dinner deductions available both as an integer percent
 * and as a decimal amount.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public interface IExpensesPerDiemSettings
    {
        string DefaultCountry { get; }
        /// <summary>
        /// Like the other Try methods, read value only when the call returns true.
        /// </summary>
        bool TryGetExpensesOver8H(int year, string country, out decimal value);
        bool TryGetExpensesOver14H(int year, string country, out decimal value);
        bool TryGetExpensesOver24H(int year, string country, out decimal value);
        bool TryGetDeductionBreakfastPercent(int year, string country, out int value);
        bool TryGetDeductionLunchPercent(int year, string country, out int value);
        bool TryGetDeductionDinnerPercent(int year, string country, out int value);
        bool TryGetDeductionBreakfast(int year, string country, out decimal value);
        bool TryGetDeductionLunch(int year, string country, out decimal value);
        bool TryGetDeductionDinner(int year, string country, out decimal value);

        bool SettingsForYearNotFound(int year, string countryCode);

        bool IsOtherOr2013(int year);
    }
}
