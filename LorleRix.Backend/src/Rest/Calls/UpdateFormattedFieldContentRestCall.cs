/*
 * Replaces the formatted content of one notes field of a record by PUT. The content is streamed
 * from the StreamProvider as UTF-8 plain text with the file extension header fixed to mhtml.
 * If-Match is sent only when an ETag is known.
 */
using VelreRa.Data;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/{Gguid}/notes/{FieldName}")]
    [HttpHeader("If-Match", "{IfMatchETag}", ExcludeIfEmpty = true)]
    [HttpMethodPut("StreamProvider")]
    [HttpHeader("Content-Type", "text/plain; charset=UTF-8")]
    [HttpHeader("ZALDETOR-FILE-EXTENSION", "mhtml")]
    public class UpdateFormattedFieldContentRestCall : XrmRestCall
    {
        public string ObjectType { get; }

        public GUID Gguid { get; }

        public FieldName FieldName { get; }

        public IStreamProvider StreamProvider { get; }

        public string ETag { get; }

        /// <summary>
        /// An ETag abc gives "\"abc\"". A null or empty ETag gives an empty string, which together
        /// with ExcludeIfEmpty leaves the header out.
        /// </summary>
        public string IfMatchETag
        {
            get
            {
                return string.IsNullOrEmpty(this.ETag) ? string.Empty : $"\"{this.ETag}\"";
            }
        }

        public UpdateFormattedFieldContentRestCall(
            ObjectTypeName objectTypeName,
            GUID gguid,
            FieldName fieldName,
            IStreamProvider streamProvider,
            string etag)
        {
            this.ObjectType = objectTypeName;
            this.Gguid = gguid;
            this.FieldName = fieldName;
            this.StreamProvider = streamProvider;
            this.ETag = etag;
        }
    }
}
