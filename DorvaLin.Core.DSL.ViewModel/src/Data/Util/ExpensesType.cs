/*
 * Four expense kinds numbered implicitly, LumpSum as 0 through Travel as 3.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public enum ExpensesType
    {
        LumpSum,
        PerDiem,
        Receipt,
        Travel
    }
}
