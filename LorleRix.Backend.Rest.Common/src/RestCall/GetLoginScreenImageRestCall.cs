/*
 * Downloads a login customization image as a stream, with the file named in the filename parameter
 * set at construction.
 */
using System.IO;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("apps/logincustomization")]
	[QueryParameter(name: "filename", value: "{FileName}")]
	public class GetLoginScreenImageRestCall : XrmRestCall<Stream>
	{
		private string FileName { get; }

		public GetLoginScreenImageRestCall(string fileName)
		{
			FileName = fileName;
		}
	}
}
