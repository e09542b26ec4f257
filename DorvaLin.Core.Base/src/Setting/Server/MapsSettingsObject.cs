/*
 * Holds one flag, false unless set, which shares the ADDRESS object type name with the address
 * settings.
 */
using LorleRix.DomainEntity.Dossier;

using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "ADDRESS")]
    public class MapsSettingsObject
    {
        [ServerProperty("MobileApps/Maps", "Hide")]
        public bool Hide { get; set; }
    }
}
