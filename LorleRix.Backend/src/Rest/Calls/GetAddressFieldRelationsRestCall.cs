/*
 * Fetches address field relations from a fixed route as an AddressFieldRelationList, and exposes a
 * settable IfNoneMatchEtag for its IETagRestCall contract.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/address/addressfieldrelations")]
    public class GetAddressFieldRelationsRestCall : XrmRestCall<AddressFieldRelationList>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
