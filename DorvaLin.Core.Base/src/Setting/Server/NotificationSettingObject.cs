/*
 * Holds one string setting with no backend restriction, which stays null until assigned.
 */
using DorvaLin.Core.Base.Setting.Server.Property;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings()]
    public class NotificationSettingObject
    {
        [ServerProperty("Notify/SystemOptions", "SmartDesignURL")]
        public string SmartDesignUrl { get; set; }
    }
}
