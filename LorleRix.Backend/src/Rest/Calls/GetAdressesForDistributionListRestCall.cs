/*
 * Lists the addresses of one distribution list, identified by its GUID in the path, and supports
 * the base class's where-string filtering.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/gwdistribution/{Gguid}/address/list")]
    [QueryParameter("fields", "{FieldsString}")]
    [QueryParameter("team-filter", "{TeamFilterString}")]
    [QueryParameter("order-by", "{OrderByString}")]
    public class GetAdressesForDistributionListRestCall : GetDataObjectListWithWhereStringRestCallBase
    {
        public string Gguid { get; }

        public GetAdressesForDistributionListRestCall(ITeamFilterSerializer teamFilterSerializer, IQueryFilterSerializer queryFilterSerializer, string guid) : base(teamFilterSerializer, queryFilterSerializer)
        {
            // The path targets the distribution list type, while search terms in the where-string
            // are qualified with the address type, because the listed items are addresses.
            ObjectTypeName = ObjectTypeNames.EmailDistributionList;
            ObjectTypeForWhereString = ObjectTypeNames.Address;
            Gguid = guid;
        }
    }
}
