using LorleRix.DomainEntity.Dossier;

using DorvaLin.Core.Base.Setting.Server.Property;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity.Person;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "ADDRESS")]
    public class AddressSettingsObject
    {
        /// <summary>
        /// Named arguments are used because the TESSA entry below passes a null key.
        /// </summary>
        [ServerProperty(group: "Address", key: "GWGenderDiversActive", Backend = XrmBackend.ZALDETOR)]
        public bool GenderDiverseActive { get; set; }

        /// <summary>
        /// The key is null here, so this entry is keyed by group alone and fills a dictionary.
        /// </summary>
        [ServerProperty(group: "ADDRESS.addressTypeName", key: null, Backend = XrmBackend.TESSA)]
        public SettingDictionary<string> TypeNames { get; set; } = new SettingDictionary<string>();
    }
}
