/*
 * Holds the address terms and letters built by AddressTermSettingsConverter; both lists are set
 * only through the constructor and stored as given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(AddressTermSettingsConverter))]
    public class AddressTermSettings
    {
        public List<string> Letters { get; private set; }

        public List<string> Terms { get; private set; }

        public AddressTermSettings(List<string> terms, List<string> letters)
        {
            Terms = terms;
            Letters = letters;
        }
    }
}
