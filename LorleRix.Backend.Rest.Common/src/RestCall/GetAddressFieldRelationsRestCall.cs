/*
 * Requests the address field relations and carries an If-None-Match ETag through IETagRestCall.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/address/addressfieldrelations")]
    public class GetAddressFieldRelationsRestCall : XrmRestCall<AddressFieldRelationList>, IETagRestCall
    {
        /// <summary>
        /// Settable so that a caller can set the ETag before sending.
        /// </summary>
        public string IfNoneMatchEtag { get; set; }
    }
}
