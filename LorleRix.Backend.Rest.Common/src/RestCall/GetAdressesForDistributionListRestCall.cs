/*
 * Lists the addresses in one email distribution list by its Gguid, with fields, team filter and
 * ordering passed as query parameters. The base class builds the where string.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/gwdistribution/{Gguid}/address/list")]
    [QueryParameter("fields", "{FieldsString}")]
    [QueryParameter("team-filter", "{TeamFilterString}")]
    [QueryParameter("order-by", "{OrderByString}")]
    public class GetAdressesForDistributionListRestCall : GetDataObjectListWithWhereStringRestCallBase
    {
        public string Gguid { get; }

        public GetAdressesForDistributionListRestCall(ITeamFilterStringBuilder teamFilterStringBuilder, IFilterStringBuilder filterStringBuilder, string guid)
            : base(teamFilterStringBuilder, filterStringBuilder)
        {
            // The call is made on the distribution list type, while the where string is built for
            // the Address type, because the rows returned are addresses rather than lists.
            ObjectTypeName = ObjectTypeNames.EmailDistributionList;
            ObjectTypeForWhereString = ObjectTypeNames.Address;
            Gguid = guid;
        }
    }
}
