/*
 * Asks the server to guess a gender from a first name, which is sent as the christianname query
 * parameter to type/address/gender on server interface v7.0.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/address/gender")]
    [RestServerInterfaceVersion("v7.0")]
    [QueryParameter("christianname", "{ChristianName}")]

    public sealed class OpenGuessGenderRestCall : XrmRestCall<GuessedGender>
    {
        public string ChristianName { get; set; }
            
        public OpenGuessGenderRestCall(string christianName)
        {
            ChristianName = christianName;
        }
    }
}
