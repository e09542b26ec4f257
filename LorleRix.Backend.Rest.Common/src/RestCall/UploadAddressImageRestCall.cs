/*
 * Uploads an image for one address record with a PUT that streams StreamToUpload as the body. It
 * sends the given MIME type as Content-Type and guards the upload with the address record's quoted
 * ETag in If-Match.
 */
using System.IO;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/ADDRESS/{Guid}/image")]
    [HttpMethodPut("StreamToUpload")]
    [HttpHeader("Content-Type", "{ContentType}")]
    [HttpHeader("If-Match", "\"{ETagOfAddressRecord}\"")]
    [IgnoreSerializeToStream]
    public class UploadAddressImageRestCall : XrmRestCall
    {
        public UploadAddressImageRestCall(GUID guid , Stream streamToUpload, string mimeType, string eTagOfAddressRecord)
        {
            Guid = guid;
            StreamToUpload = streamToUpload;
            ETagOfAddressRecord = eTagOfAddressRecord;
            ContentType = mimeType;
        }

        public string ContentType { get; }
        public GUID Guid { get; }
        public Stream StreamToUpload { get; }
        public string ETagOfAddressRecord { get; }
    }
}
