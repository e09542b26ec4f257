/*
 * Fetches all salutations for one country as a SalutationsCollection, tagged for interface v7.0,
 * with the country code placed into the path.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Rest Call um die Anreden für ein Land abzurufen.
    /// </summary>
    [RestServerInterfaceVersion("v7.0")]
    [RestPath("type/address/salutation/{CountryCode}")]
    public sealed class GetMultipleSalutationsByCountryRestCall : XrmRestCall<SalutationsCollection>
    {
        /// <summary>
        /// Passed into the path exactly as given, with no check or change.
        /// </summary>
        public string CountryCode { get; }

        public GetMultipleSalutationsByCountryRestCall(string countryCode)
        {
            CountryCode = countryCode;
        }
    }
}
