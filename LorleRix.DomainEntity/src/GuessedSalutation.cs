using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The salutation the server proposes for a name ({"addressTerm", "addressLetter"}).
    /// </summary>
    public class GuessedSalutation
    {
        [JsonProperty(PropertyName = "addressTerm")]
        public string AddressTerm { get; set; }

        [JsonProperty(PropertyName = "addressLetter")]
        public string AddressLetter { get; set; }
    }

    /// <summary>
    /// The gender keyword and salutation the server proposes for a name ({"gender",
    /// "addressTerm", "addressLetter"}).
    /// </summary>
    public class GuessedGenderAndSalutation : GuessedSalutation
    {
        [JsonProperty(PropertyName = "gender")]
        public string Gender { get; set; }
    }
}
