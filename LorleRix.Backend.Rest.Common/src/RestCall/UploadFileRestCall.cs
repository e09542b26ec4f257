/*
 * Uploads a new document file with a POST of the stream plus its extension header, and allows
 * three minutes. It returns the created document's GUID, taken from the Location header.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/DOCUMENT/file")]
    [HttpMethodPost("StreamToUpload")]
	[HttpHeader("ZALDETOR-FILE-EXTENSION", "{FileExtension}")]
	[IgnoreSerializeToStream]
	public sealed class UploadFileRestCall : XrmRestCall<GUID>
	{
        public UploadFileRestCall(Stream streamToUpload, string fileExtension)
		{
		    StreamToUpload = streamToUpload;
			FileExtension = fileExtension;
        }

        public string FileExtension { get; }
        public Stream StreamToUpload { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = TimeSpan.FromMinutes(3);

            return httpRequest;
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            await base.ProcessResponseAsync(httpResponse, restResponse);
            // The base processing runs first. The GUID is the segment after the last document
            // segment, so .../type/document/ABC gives ABC.
            var list = httpResponse.Headers["Location"].Split('/').ToList();

            // The comparison is case-sensitive, so a segment DOCUMENT does not match.
            int indexOfDocument = list.FindLastIndex(p => p.Equals("document"));

            string guid = list[indexOfDocument + 1];

            restResponse.Entity = new GUID(guid);
        }
    }
}
