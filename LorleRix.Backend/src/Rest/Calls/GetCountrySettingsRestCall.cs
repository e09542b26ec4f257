/*
 * Requests the country settings metadata and can carry an ETag in IfNoneMatchEtag for a
 * conditional request.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("metadata/country")]
    public class GetCountrySettingsRestCall : XrmRestCall<CountrySettingsObject>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
