/*
 * Holds one int setting on the Gw backend whose key is a numeric string. The property stays 0
 * until assigned.
 */
using LorleRix.DomainEntity.Dossier;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "BSVOUCHER")]
    public class ReceiptSettingsObject
    {
        [ServerProperty("ModulesAndSolutions/DBVersion", "8091", Backend = XrmBackend.Gw)]
        public int EasyInvoiceActivated { get; set; }
    }
}
