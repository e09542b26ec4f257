/*
 * Lists distribution lists through the where-string list base, adding fields, team-filter,
 * order-by and contains-address query parameters.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Util;
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Common.RestCall;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/gwdistribution/list")]
    [QueryParameter(name: "fields", value: "{FieldsString}")]
    [QueryParameter(name: "team-filter", value: "{TeamFilterString}")]
    [QueryParameter(name: "order-by", value: "{OrderByString}")]
    [QueryParameter(name: "contains-address", value : "{AddressGguid}")]
    public class GetDistributionListsRestCall : GetDataObjectListWithWhereStringRestCallBase
	{
	    public string AddressGguid { get; }

		public GetDistributionListsRestCall(ITeamFilterStringBuilder teamFilterStringBuilder,
			IFilterStringBuilder filterStringBuilder, string addressGuid)
			: base(teamFilterStringBuilder, filterStringBuilder)
		{
			// Both are set to the distribution-list type, so any search clause the base builds is
			// prefixed with the same type the call lists.
			ObjectTypeName = ObjectTypeNames.EmailDistributionList;
			ObjectTypeForWhereString = ObjectTypeNames.EmailDistributionList;
		    AddressGguid = addressGuid;
		}
	}
}
