/*
 * Replaces the file of an object with a PUT that streams FileStream as the body, sends the file
 * extension in a custom header and the ETag in If-Match, and allows three minutes.
 */
using System;
using System.IO;
using VelreRa.Attributes;
using VelreRa.Http;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/{ObjectTypeName}/{Gguid}/file")]
    [HttpMethodPut("FileStream")]
    [HttpHeader("ZALDETOR-FILE-EXTENSION", "{FileExtension}")]
    [HttpHeader("If-Match", "\"{ETag}\"")]
    [IgnoreSerializeToStream]
    public class UpdateFileRestCall : XrmRestCall
    {
        public UpdateFileRestCall(ObjectTypeName objectTypeName, GUID gguid, string etag, Stream fileStream, string fileExtension)
        {
            // Type name and GUID are stored as strings because they fill the
            // /type/{ObjectTypeName}/{Gguid}/file path.
            ObjectTypeName = (string)objectTypeName;
            Gguid = (string)gguid;
            ETag = etag;
            FileStream = fileStream;
            FileExtension = fileExtension;          
        }

        public string ObjectTypeName { get; }
        public string Gguid { get; }
        public string ETag { get; }
        public string FileExtension { get; }
        public Stream FileStream { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = TimeSpan.FromMinutes(3);

            return httpRequest;
        } 
    }
}
