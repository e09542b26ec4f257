/*
 * Sorts expense entries into four kinds. It converts between those kinds, the fixed type ids
 * stored in the expenses type field, and suggested selection values. Ids are compared without
 * regard to case, and anything unrecognised, including null, falls back to Receipt. Suggested
 * values are matched against the lump-sum, per-diem and travel values held in the expenses
 * settings.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;
using JetBrains.Annotations;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class ExpensesUtil
    {
        public enum Type
        {
            LumpSum,
            PerDiem,
            Receipt,
            Travel
        }

        private const string TYPEID_LUMP_SUM = "LUMPSUM";
        private const string TYPEID_PER_DIEM = "PERDIEM";
        private const string TYPEID_RECEIPT = "RECEIPT";
        private const string TYPEID_TRAVEL = "TRAVEL";

        public static Type GetExpensesTypeFromCoreDataObject([NotNull] ICoreDataObject coreDataObject)
        {
            return GetExpensesType(coreDataObject[FieldNames.Expenses.ExpensesType].GetValue<string>());
        }

        public static Type GetExpensesTypeFromDependentFields([NotNull] IDependentFields dependentFields)
        {
            return GetExpensesType(dependentFields.GetValue<string>(FieldNames.Expenses.ExpensesType));
        }

        /// <summary>
        /// Receipt has no settings value of its own; any suggested value that equals none of the
        /// three settings values becomes Receipt.
        /// </summary>
        public static Type GetExpensesTypeFromGwsType(ExpensesSettingsObject expensesSettings, [NotNull] SelectionValueListFieldType.SuggestedType suggestedType)
        {
            if (suggestedType.DatabaseLanguageValueEquals(expensesSettings.LumpSum))
                return Type.LumpSum;
            if (suggestedType.DatabaseLanguageValueEquals(expensesSettings.PerDiem))
                return Type.PerDiem;
            if (suggestedType.DatabaseLanguageValueEquals(expensesSettings.Travel))
                return Type.Travel;

            return Type.Receipt;
        }

        /// <summary>
        /// Returns the first suggested value whose kind matches, or null if none does. Asking for
        /// Receipt therefore returns the first value that matches none of the settings.
        /// </summary>
        public static SelectionValueListFieldType.SuggestedType GetGwsTypeForExpensesType(ExpensesSettingsObject expensesSettings, SelectionValueListFieldType.SuggestedTypes suggestedTypes, Type expensesType)
        {
            foreach (var suggestedType in suggestedTypes)
            {
                if (GetExpensesTypeFromGwsType(expensesSettings, suggestedType) == expensesType)
                    return suggestedType;
            }

            return null;
        }

        /// <summary>
        /// Receipt and any undefined enum value give the RECEIPT id, so
        /// GetExpensesType(GetExpensesTypeId(t)) returns t for each defined kind.
        /// </summary>
        public static string GetExpensesTypeId(Type expensesType)
        {
            switch (expensesType)
            {
                case Type.LumpSum:
                    return TYPEID_LUMP_SUM;

                case Type.PerDiem:
                    return TYPEID_PER_DIEM;

                case Type.Travel:
                    return TYPEID_TRAVEL;

                default:
                    return TYPEID_RECEIPT;
            }
        }

        public static Type GetExpensesType(string expensesTypeId)
        {
            // Upper-casing maps "perdiem" to PerDiem, and null becomes empty and falls through to
            // Receipt.
            switch ((expensesTypeId ?? string.Empty).ToUpperInvariant())
            {
                case TYPEID_LUMP_SUM:
                    return Type.LumpSum;

                case TYPEID_PER_DIEM:
                    return Type.PerDiem;

                case TYPEID_TRAVEL:
                    return Type.Travel;

                default:
                    return Type.Receipt;
            }
        }
    }
}
