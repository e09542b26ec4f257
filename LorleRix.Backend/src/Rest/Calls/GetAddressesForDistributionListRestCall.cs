/*
 * Lists the address objects of one distribution list. The three filter serializers go to
 * GetDataObjectListRestCallBase with the object type fixed to Address, and the list id fills the
 * route placeholder.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/gwdistribution/{DistributionListGuid}/address/list")]
    public class GetAddressesForDistributionListRestCall : GetDataObjectListRestCallBase
    {
        public GUID DistributionListGuid { get; }
        public GetAddressesForDistributionListRestCall(IQueryFilterSerializer queryFilterSerializer,
            ITeamFilterSerializer teamFilterSerializer,
            ISmartTagFilterSerializer smartTagFilterSerializer,
            GUID distributionListGuid) 
            : base(queryFilterSerializer, teamFilterSerializer, smartTagFilterSerializer, ObjectTypeNames.Address)
        {
            DistributionListGuid = distributionListGuid;
        }
    }
}
