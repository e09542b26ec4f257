/*
 * Converts expense categories between the ExpensesType enum, stored string identifiers and the
 * suggested type values set in expense settings. Both readers take the expenses type field as a
 * string and pass it to GetExpensesType, so they share its parsing and its fallback to Receipt.
 * GetExpensesTypeId is its inverse, so an identifier it produces parses back to the same category.
 * GetGwsTypeForExpensesType calls GetExpensesTypeFromGwsType on each candidate, so both follow the
 * same precedence. All members are static and hold no state.
 */
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    /// <summary>
    /// Maps expense categories to and from uppercase stored identifiers and settings-defined type
    /// values.
    /// </summary>
    public static class ExpensesUtilGw
    {
        /// <summary>
        /// Each identifier is uppercase because GetExpensesType upper-cases its input before
        /// matching, so a constant with lowercase letters could never be matched.
        /// </summary>
        private const string TYPEID_LUMP_SUM = "LUMPSUM";

        private const string TYPEID_PER_DIEM = "PERDIEM";

        private const string TYPEID_RECEIPT = "RECEIPT";

        private const string TYPEID_TRAVEL = "TRAVEL";

        /// <summary>
        /// Extension method; a null or empty field value ends up as Receipt through
        /// GetExpensesType.
        /// </summary>
        public static ExpensesType GetExpensesTypeFromCoreDataObject(this ICoreDataObject coreDataObject)
        {
            return GetExpensesType(
                coreDataObject[LorleRix.DomainEntity.FieldNames.Expenses.ExpensesType]
                    .GetValue<string>());
        }

        public static ExpensesType GetExpensesTypeFromDependentFields(IDependentFields dependentFields)
        {
            return GetExpensesType(
                dependentFields.GetValue<string>(LorleRix.DomainEntity.FieldNames.Expenses.ExpensesType));
        }

        public static ExpensesType GetExpensesTypeFromGwsType(
            ExpensesSettingsObject expensesSettings,
            SuggestedType suggestedType)
        {
            // Checked in order lump sum, per diem, travel; anything not matching falls back to
            // receipt.
            if (suggestedType
                .DatabaseLanguageValueEquals(expensesSettings.LumpSum))
            {
                return ExpensesType.LumpSum;
            }
            // Order matters: if the settings give lump sum and per diem the same value, a matching
            // suggested type is always classed as LumpSum.
            if (suggestedType
                .DatabaseLanguageValueEquals(expensesSettings.PerDiem))
            {
                return ExpensesType.PerDiem;
            }
            if (suggestedType
                .DatabaseLanguageValueEquals(expensesSettings.Travel))
            {
                return ExpensesType.Travel;
            }
            return ExpensesType.Receipt;
        }

        public static SuggestedType GetGwsTypeForExpensesType(
            ExpensesSettingsObject expensesSettings,
            SuggestedTypes suggestedTypes,
            ExpensesType expensesType)
        {
            // Returns the first suggested type mapping to the requested category, or null if none
            // does; for receipt, any unmatched type qualifies.
            foreach (var suggestedType in suggestedTypes)
            {
                var type = GetExpensesTypeFromGwsType(expensesSettings, suggestedType);
                if (type == expensesType)
                {
                    return suggestedType;
                }
            }
            return null;
        }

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
                // Receipt and any enum value outside the three named cases all map to RECEIPT,
                // which parses back as Receipt.
                default:
                    return TYPEID_RECEIPT;
            }
        }

        public static ExpensesType GetExpensesType(string expensesTypeId)
        {
            // Matching ignores case; null, empty or unknown identifiers map to receipt.
            switch ((expensesTypeId ?? string.Empty).ToUpperInvariant())
            {
                // For example, "perDiem" becomes "PERDIEM" after ToUpperInvariant and so returns
                // PerDiem.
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
