/*
 * Groups expense settings, and every entry is bound to the Gw backend. Plain strings hold rates,
 * type names and the default country. Per-diem values sit in get-only SettingDictionary instances,
 * each created with the object and each with a group ending in '/%'. A nullable enum records the
 * per-diem calculation choice.
 */
using LorleRix.DomainEntity;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "ITDSPESEN")]
    public class ExpensesSettingsObject
    {
        #region Expenseslist / Ausgabenart

        /// <summary>
        /// These first entries put the item name in the group slot and the text 'expenses' in the
        /// key slot. The constructor takes group first, so swapping the two strings would change
        /// which group/key pair the property names.
        /// </summary>
        [ServerProperty("kmintern", "expenses", Backend = XrmBackend.Gw)]
        public string KmIntern { get; set; } = "0.3";

        [ServerProperty("kmextern", "expenses", Backend = XrmBackend.Gw)]
        public string KmExtern { get; set; }= "0.3";

        /// <summary>
        /// The dictionaries are get-only, so the instance can't be replaced and only its contents
        /// change. The three percent deductions hold int values, and the amounts below hold decimal
        /// values.
        /// </summary>
        [ServerProperty("percent/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<int> PerDiemDeductionBreakfastPercent { get; } = new SettingDictionary<int>();

        [ServerProperty("Lunchpercent/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<int> PerDiemDeductionLunchPercent { get; } = new SettingDictionary<int>();

        [ServerProperty("dinnerpercent/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<int> PerDiemDeductionDinnerPercent { get; } = new SettingDictionary<int>();

        [ServerProperty("breakfast/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<decimal> PerDiemDeductionBreakfast { get; } = new SettingDictionary<decimal>();

        [ServerProperty("Lunch/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<decimal> PerDiemDeductionLunch { get; } = new SettingDictionary<decimal>();

        [ServerProperty("dinner/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<decimal> PerDiemDeductionDinner { get; } = new SettingDictionary<decimal>();

        [ServerProperty("expenses8h/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<decimal> PerDiemExpensesOver8h { get; } = new SettingDictionary<decimal>();

        [ServerProperty("expenses24h/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<decimal> PerDiemExpensesOver24h { get; } = new SettingDictionary<decimal>();

        [ServerProperty("expenses14h/%", "expenses", Backend = XrmBackend.Gw)]
        public SettingDictionary<decimal> PerDiemExpensesOver14h { get; } = new SettingDictionary<decimal>();

        [ServerProperty("ITDEXPENSES/TYPES", "LUMPSUM", Backend = XrmBackend.Gw)]
        public string LumpSum { get; set; }

        [ServerProperty("ITDEXPENSES/TYPES", "PERDIEM", Backend = XrmBackend.Gw)]
        public string PerDiem { get; set; }

        [ServerProperty("ITDEXPENSES/TYPES", "TRAVEL", Backend = XrmBackend.Gw)]
        public string Travel { get; set; }

        /// <summary>
        /// ContainsMacro is set because this group holds the $CURRENT_USER$ token. It is the only
        /// entry in this file that sets the flag.
        /// </summary>
        [ServerProperty("AllowanceSupportMapping/$CURRENT_USER$", "Options", ContainsMacro = true, Backend = XrmBackend.Gw)]
        public string UsedCar { get; set; }

        [ServerProperty("defaultcountry", "expenses", Backend = XrmBackend.Gw)]
        public string DefaultCountry { get; set; }

        /// <summary>
        /// Being nullable lets null stand for an unset value, apart from any enum member.
        /// </summary>
        [ServerProperty("ITDEXPENSES/PerDiemSettings", "PerDiemCalculationType", Backend = XrmBackend.Gw)]
        public PerDiemComputationType? PerDiemCalculationType { get; set; }

        #endregion Expenseslist / Parameter
    }
}
