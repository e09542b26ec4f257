/*
 * Converts between the ExpensesType enum and its lowercase text identifiers. Any value that is not
 * mapped falls back to receipt in both directions.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class ExpensesUtilOpen
    {

        private const string TYPEID_LUMP_SUM = "lumpsum";

        private const string TYPEID_PER_DIEM = "perdiem";

        private const string TYPEID_RECEIPT = "receipt";

        private const string TYPEID_TRAVEL = "travel";

        public static string GetExpensesTypeId(ExpensesType expensesType)
        {
            switch (expensesType)
            {
                case ExpensesType.LumpSum:
                    return TYPEID_LUMP_SUM;
                case ExpensesType.PerDiem:
                    return TYPEID_PER_DIEM;
                case ExpensesType.Travel:
                    return TYPEID_TRAVEL;
                default:
                    return TYPEID_RECEIPT;
            }
        }

        /// <summary>
        /// Matching ignores case because the text is lower-cased first, so "PerDiem" maps to
        /// PerDiem. Null or empty text maps to Receipt.
        /// </summary>
        public static ExpensesType GetExpensesType(string expensesTypeId)
        {
            switch ((expensesTypeId ?? string.Empty).ToLowerInvariant())
            {
                case TYPEID_LUMP_SUM:
                    return ExpensesType.LumpSum;
                case TYPEID_PER_DIEM:
                    return ExpensesType.PerDiem;
                case TYPEID_TRAVEL:
                    return ExpensesType.Travel;
                default:
                    return ExpensesType.Receipt;
            }
        }
    }
}
