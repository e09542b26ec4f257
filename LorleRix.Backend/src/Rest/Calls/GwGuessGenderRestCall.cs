/*
 * Asks the server to guess a gender from a first name, which is sent as the christianname query
 * parameter of a request to type/address/gender.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/address/gender")]
    [QueryParameter("christianname", "{ChristianName}")]

    public sealed class GwGuessGenderRestCall : XrmRestCall<GuessedGender>
    {
        public string ChristianName { get; set; }
            
        public GwGuessGenderRestCall(string christianName)
        {
            ChristianName = christianName;
        }
    }
}
