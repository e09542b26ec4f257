/*
 * Replaces the file content of an existing record by PUT, sending the file extension as a header
 * and the record ETag as a quoted If-Match header. The request timeout is raised to three minutes.
 * On servers without the SupportsEmptyFileExtensionHeader feature, the extension header is dropped
 * when its value is empty.
 */
using System;
using VelreRa.Storage;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/{Gguid}/file")]
    [HttpMethodPut("File")]
    [HttpHeader("ZALDETOR-FILE-EXTENSION", "{FileExtension}")]
    [HttpHeader("If-Match", "\"{ETag}\"")]
    public class UpdateFileRestCall : XrmRestCall
    {
        private readonly IServerFeatureSet _serverFeatureSet;

        public string ObjectTypeName { get; }

        public string Gguid { get; }

        public string ETag { get; }

        public string FileExtension { get; }

        public ICrossPlatformFile File { get; }

        public UpdateFileRestCall(
            IServerFeatureSet serverFeatureSet,
            ObjectTypeName objectTypeName,
            GUID gguid,
            string etag,
            ICrossPlatformFile @file,
            string fileExtension)
        {
            _serverFeatureSet = serverFeatureSet;
            this.ObjectTypeName = objectTypeName;
            this.Gguid = gguid;
            this.ETag = etag;
            this.File = @file;
            this.FileExtension = fileExtension;
        }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);

            // Set when the request is created, so the longer timeout applies to this upload only.
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }

        protected override void FillParametrizedHeaders(HttpHeaderCollection httpHeadersFromAnnotations)
        {
            // The base fills the header templates first, so the check below sees the real
            // extension value.
            base.FillParametrizedHeaders(httpHeadersFromAnnotations);

            // For example, an empty extension removes the header when the feature is unavailable,
            // while "pdf" keeps it; the name match ignores case.
            if (!_serverFeatureSet.SupportsEmptyFileExtensionHeader.IsAvailable)
            {
                httpHeadersFromAnnotations.RemoveAll(header =>
                    string.Equals(header.Name, "ZALDETOR-FILE-EXTENSION", StringComparison.OrdinalIgnoreCase) &&
                    string.IsNullOrEmpty(header.Value));
            }
        }
    }
}
