/*
 * Creates a new document by POSTing file content from a stream provider, with the extension as a
 * header. The request timeout is raised to three minutes. The new document GUID is read from the
 * response Location header rather than from the body. On servers without
 * SupportsEmptyFileExtensionHeader, an empty extension header is removed before sending.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Data;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/DOCUMENT/file")]
    [HttpMethodPost("FileStreamProvider")]
    [HttpHeader("ZALDETOR-FILE-EXTENSION", "{FileExtension}")]
    public sealed class UploadFileRestCall : XrmRestCall<GUID>
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public string FileExtension { get; }

        public IStreamProvider FileStreamProvider { get; }

        public UploadFileRestCall(IServerFeatureSet serverFeatureSet, IStreamProvider fileStreamProvider, string fileExtension)
        {
            _serverFeatureSet = serverFeatureSet;
            this.FileStreamProvider = fileStreamProvider;
            this.FileExtension = fileExtension;
        }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);

            // Applies only to this request, to allow for large uploads.
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<GUID> restResponse)
        {
            // The base response handling is not called; the GUID comes from the Location header,
            // matched against the document type.
            restResponse.Entity = this.ReadDataObjectGuidFromResponseLocation(httpResponse, "document");
            return Task.CompletedTask;
        }

        protected override void FillParametrizedHeaders(HttpHeaderCollection httpHeadersFromAnnotations)
        {
            // Header templates must be filled by the base before the empty-value check can see
            // them.
            base.FillParametrizedHeaders(httpHeadersFromAnnotations);

            // For example, an empty extension drops the header when the feature is unavailable,
            // while "docx" keeps it.
            if (!_serverFeatureSet.SupportsEmptyFileExtensionHeader.IsAvailable)
            {
                httpHeadersFromAnnotations.RemoveAll(header =>
                    string.Equals(header.Name, "ZALDETOR-FILE-EXTENSION", StringComparison.OrdinalIgnoreCase) &&
                    string.IsNullOrEmpty(header.Value));
            }
        }
    }
}
