/*
 * Holds two ServerProperty-tagged settings, a string and a flag. Neither names a backend, and they
 * stay null or false until assigned.
 */
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings()]
    public class AppOverridesSettingsObject
    {
        [ServerProperty("MobileApps/Customizations", "OnlineHelpUrl")]
        public string OnlineHelpUrl { get; set; }

        [ServerProperty("MobileApps/Mail", "UseCitrixSecureMail")]
        public bool UseCitrixSecureMail { get; set; }
    }
}
