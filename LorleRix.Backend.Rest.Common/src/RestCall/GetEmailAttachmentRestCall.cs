using VelreRa.Attributes;
using VelreRa.Storage;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	/// <summary>
	/// Downloads one attachment of a stored e-mail into the given output file.
	/// </summary>
	[RestPath("type/emailstore/{Gguid}/attachment/{Id}")]
	public class GetEmailAttachmentRestCall : XrmFileRestCall
	{
		public GUID Gguid { get; }
		/// <summary>
		/// Gets the ID of the attachment WITHIN the email!
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// outputFile is passed to the base class, which writes the response there.
		/// </summary>
		public GetEmailAttachmentRestCall(GUID gguid, string id, ICrossPlatformFile outputFile) : base(outputFile)
		{
			Gguid = gguid;
			Id = id;
		}
	}
}
