/*
 * Describes a GET of all users with full details. The entries-per-page value is fixed at the
 * literal -1, and an If-None-Match ETag goes through IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("user/full")]
	[QueryParameter("entries-per-page", "-1")]
	public class GetUsersRestCall : XrmRestCall<PermissionOwnerList<UserObject>>, IETagRestCall
	{
		public string IfNoneMatchEtag { get; set; }
	}
}
