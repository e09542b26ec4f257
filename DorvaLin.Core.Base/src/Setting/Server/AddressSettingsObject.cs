using LorleRix.DomainEntity.Dossier;

using DorvaLin.Core.Base.Setting.Server.Property;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "ADDRESS")]
    public class AddressSettingsObject
    {
        /// <summary>
        /// Named arguments are used because the Open entry below passes a null key.
        /// </summary>
        [ServerProperty(group: "Address", key: "GWGenderDiversActive", Backend = XrmBackend.Gw)]
        public bool GenderDiverseActive { get; set; }

        /// <summary>
        /// The key is null here, so this entry is keyed by group alone and fills a dictionary.
        /// </summary>
        [ServerProperty(group: "ADDRESS.addressTypeName", key: null, Backend = XrmBackend.Open)]
        public SettingDictionary<string> TypeNames { get; set; } = new SettingDictionary<string>();
    }
}
