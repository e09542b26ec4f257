/*
 * Requests the attachment file infos of one stored email, identified by the constructor-set Gguid
 * named in the path.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("type/emailstore/{Gguid}/attachment/list")]
	public class GetEmailAttachmentInformationRestCall : XrmRestCall<DataObjectFileInfoList>
	{
		public GUID Gguid { get; }

		public GetEmailAttachmentInformationRestCall(GUID gguid)
		{
			Gguid = gguid;
		}
	}
}
