using System;
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Posts FileStream as the body and sends FileExtension in the ZALDETOR-FILE-EXTENSION header; the
    /// new document's GUID comes from the response Location, not the body.
    /// </summary>
    [RestPath("type/DOCUMENT/file")]
    [HttpMethodPost(nameof(FileStream))]
    [HttpHeader("ZALDETOR-FILE-EXTENSION", "{"+nameof(FileExtension)+"}")]
    public class UploadFileStreamRestCall : XrmRestCall<GUID>
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public UploadFileStreamRestCall(IServerFeatureSet serverFeatureSet, Stream fileStream, string fileExtension)
        {
            _serverFeatureSet = serverFeatureSet;
            FileStream = fileStream;
            FileExtension = fileExtension;
        }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);

            // File uploads can run long, so the timeout is raised to three minutes.
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            restResponse.Entity = ReadDataObjectGuidFromResponseLocation(httpResponse, "document");
            return Task.CompletedTask;
        }

        public string FileExtension { get; }

        public Stream FileStream { get; }

        /// <summary>
        /// Runs after the base fills the annotated headers, so the extension header already holds
        /// its resolved value here.
        /// </summary>
        protected override void FillParametrizedHeaders(HttpHeaderCollection httpHeadersFromAnnotations)
        {
            base.FillParametrizedHeaders(httpHeadersFromAnnotations);

            // remove an empty file extension header if the server does not support it
            // otherwise, an empty file extension would lead to an error response from the server
            if (!_serverFeatureSet.SupportsEmptyFileExtensionHeader.IsAvailable)
            {
                // Only a header that is both named ZALDETOR-FILE-EXTENSION and empty or null is
                // dropped; a non-empty extension is always sent.
                httpHeadersFromAnnotations.RemoveAll(header => 
                        string.Equals(header.Name, "ZALDETOR-FILE-EXTENSION", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(header.Value));
            }
        }
    }
}
