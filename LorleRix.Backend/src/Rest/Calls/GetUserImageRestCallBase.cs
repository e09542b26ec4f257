/*
 * Describes a GET of the image of one address record, identified by the constructor's gguid in the
 * path. It holds optional maximum width and height and carries an If-None-Match ETag through
 * IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/address/{Gguid}/image")]
	[SuppressLoggingNotFoundErrors]
	public class GetUserImageRestCallBase : XrmRestCall<BinaryResponse>, IETagRestCall
	{
		private GUID Gguid { get; }
		public int? MaxWidth { get; }
		public int? MaxHeight { get; }

		public GetUserImageRestCallBase(GUID gguid, int? maxWidth = null, int? maxHeight = null)
		{
			Gguid = gguid;
			MaxWidth = maxWidth;
			MaxHeight = maxHeight;
		}

		public string IfNoneMatchEtag { get; set; }
	}
}
