/*
 * Describes a GET of server version information at version/server, carrying an If-None-Match ETag
 * through IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("version/server")]
	public class GetServerVersionInformationRestCall : XrmRestCall<ServerVersionInformation>, IETagRestCall
	{
		public string IfNoneMatchEtag { get; set; }
	}
}
