/*
 * BSVOUCHER setting read from ModulesAndSolutions/DBVersion under key 8091, held as an int.
 */
namespace LorleRix.DomainEntity.Settings
{
    [PropertyBasedServerSettings(ObjectTypeName = "BSVOUCHER")]
    public class ReceiptSettingsObject
    {
        [ServerProperty("ModulesAndSolutions/DBVersion", "8091")]
        public int EasyInvoiceActivated { get; set; }
    }
}
