/*
 * Maps expense settings of the ITDSPESEN object type to server group and key pairs. Properties
 * without an initializer keep their type's default until set.
 */
namespace LorleRix.DomainEntity.Settings
{
    [PropertyBasedServerSettings(ObjectTypeName = "ITDSPESEN")]
    public class ExpensesSettingsObject
    {
        [ServerProperty("ITDEXPENSES/TYPES", "LUMPSUM")]
        public string LumpSum { get; set; }

        [ServerProperty("ITDEXPENSES/TYPES", "PERDIEM")]
        public string PerDiem { get; set; }

        [ServerProperty("ITDEXPENSES/TYPES", "TRAVEL")]
        public string Travel { get; set; }

        /// <summary>
        /// The group contains the $CURRENT_USER$ macro, which is flagged with ContainsMacro.
        /// </summary>
        [ServerProperty("AllowanceSupportMapping/$CURRENT_USER$", "Options", ContainsMacro = true)]
        public string UsedCar { get; set; }

        /// <summary>
        /// The group is kmintern and the key is expenses. As with KmExtern, the value defaults to
        /// the string 0.3.
        /// </summary>
        [ServerProperty("kmintern", "expenses")]
        public string KmIntern { get; set; } = "0.3";

        [ServerProperty("kmextern", "expenses")]
        public string KmExtern { get; set; } = "0.3";

        [ServerProperty("defaultcountry", "expenses")]
        public string DefaultCountry { get; set; }

        [ServerProperty("ITDEXPENSES/PerDiemSettings", "PerDiemCalculationType")]
        public int PerDiemCalculationType { get; set; }
    }
}
