/*
 * Uploads an image for an address record by PUT to its image path. The body comes from the
 * StreamProvider, and the Content-Type is the MIME type given by the caller. The address record
 * ETag goes into a quoted If-Match header.
 */
using VelreRa.Data;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/ADDRESS/{Guid}/image")]
    [HttpMethodPut("StreamProvider")]
    [HttpHeader("Content-Type", "{ContentType}")]
    [HttpHeader("If-Match", "\"{ETagOfAddressRecord}\"")]
    public class UploadAddressImageRestCall : XrmRestCall
    {
        /// <summary>
        /// Set from the mimeType argument, for example "image/png", and sent as the request
        /// Content-Type.
        /// </summary>
        public string ContentType { get; }

        public GUID Guid { get; }

        public IStreamProvider StreamProvider { get; }

        /// <summary>
        /// ETag of the address record itself, not of any earlier image.
        /// </summary>
        public string ETagOfAddressRecord { get; }

        public UploadAddressImageRestCall(
            GUID guid,
            IStreamProvider streamProvider,
            string mimeType,
            string eTagOfAddressRecord)
        {
            this.Guid = guid;
            this.StreamProvider = streamProvider;
            this.ETagOfAddressRecord = eTagOfAddressRecord;
            this.ContentType = mimeType;
        }
    }
}
