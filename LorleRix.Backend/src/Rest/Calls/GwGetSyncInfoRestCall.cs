/*
 * Describes a GET of sync information for one object type, with the type name stored as a string
 * for the path and an If-None-Match ETag carried through IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectTypeName}/syncinfo")]
	public class GwGetSyncInfoRestCall : XrmRestCall<SyncInfo>, IETagRestCall
	{
		public string ObjectTypeName { get; }

		public string IfNoneMatchEtag { get; set; }

		public GwGetSyncInfoRestCall(ObjectTypeName objectTypeName)
		{
			ObjectTypeName = objectTypeName;
		}
	}
}
