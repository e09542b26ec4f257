/*
 * Hide flag from MobileApps/Maps for the ADDRESS object type; false unless set.
 */
namespace LorleRix.DomainEntity.Settings
{
    [PropertyBasedServerSettings(ObjectTypeName = "ADDRESS")]
    public class MapsSettingsObject
    {
        [ServerProperty("MobileApps/Maps", "Hide")]
        public bool Hide { get; set; }
    }
}
