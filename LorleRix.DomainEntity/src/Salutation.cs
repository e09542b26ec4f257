/*
 * Plain data object with a gender and its address term and letter, mapped to the JSON names
 * gender, addressTerm and addressLetter.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    public class Salutation
    {
        #region Properties

        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }

        [JsonProperty(PropertyName = "addressTerm")]
        public string AddressTerm { get; set; }

        [JsonProperty(PropertyName = "addressLetter")]
        public string AddressLetter { get; set; }
        #endregion
    }
}
