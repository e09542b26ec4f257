/*
 * Declares the request for the list of email distribution lists on the type/gwdistribution/list
 * path, built on the shared data-object list base with its three filter serializers and the
 * EmailDistributionList type name.
 */
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Services.Querying.Serializers;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/gwdistribution/list")]
    [QueryParameter("contains-address", "{ContainsAddressGuid}")]
    public class GetDistributionListsRestCall : GetDataObjectListRestCallBase
    {
        /// <summary>
        /// Bound into the contains-address query parameter, so a caller can narrow the lists to
        /// those that hold the address with this GUID.
        /// </summary>
        public GUID ContainsAddressGuid { get; set; }

        public GetDistributionListsRestCall(IQueryFilterSerializer queryFilterSerializer, ITeamFilterSerializer teamFilterSerializer, ISmartTagFilterSerializer smartTagFilterSerializer) 
            : base(queryFilterSerializer, teamFilterSerializer, smartTagFilterSerializer, ObjectTypeNames.EmailDistributionList)
        { }
    }
}
