/*
 * Fetches the notes of one object as a multipart/alternative message, requested through the Accept
 * header. The type and Gguid set in the constructor fill the path.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("type/{ObjectType}/{Gguid}/notes/NOTES2")]
	[HttpHeader(name: "Accept", value: "multipart/alternative")]
	public class GetFormattedNotesRestCall : XrmRestCall<ZaldetorMimeMessage>
	{
		private string ObjectType { get; }
		private GUID Gguid { get; }

		public GetFormattedNotesRestCall(string objectTypeName, GUID gguid)
		{
			ObjectType = objectTypeName;
			Gguid = gguid;
		}
	}
}
