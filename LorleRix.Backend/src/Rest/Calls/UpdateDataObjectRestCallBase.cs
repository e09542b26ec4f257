/*
 * Shared base for PUT updates of a single record. It sends the DataObject as JSON, with its ETag
 * as a quoted If-Match header, and reads the path values live from that object. The result is a
 * DataObjectTag for the same record with the new ETag from the response headers.
 */
using System;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodPut("DataObject")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpHeader("If-Match", "\"{ETag}\"")]
    public abstract class UpdateDataObjectRestCallBase : XrmRestCall<DataObjectTag>
    {
        public IDataObject DataObject { get; }

        public string ObjectTypeName => this.DataObject.ObjectTypeName;

        public string Gguid => this.DataObject.GGUID;

        public string ETag => this.DataObject.ETag;

        protected UpdateDataObjectRestCallBase(IDataObject dataObject)
        {
            // Rejects a null object or one without a GGUID or type, since the path and the
            // resulting tag both depend on them.
            if (dataObject == null || dataObject.GGUID == null || dataObject.ObjectTypeName == null)
            {
                throw new ArgumentException();
            }

            this.DataObject = dataObject;
        }

        /// <summary>
        /// Does not call the base; the entity is built from the request's own type and GGUID plus
        /// the response ETag, not from the response body.
        /// </summary>
        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
        {
            if (httpResponse.Headers.TryGetFirstValue("ETag", out var newETag) && !string.IsNullOrEmpty(newETag))
            {
                // Strips the surrounding quotes, so a header value "\"7\"" becomes 7.
                newETag = newETag.Trim('"');
            }

            restResponse.Entity = new DataObjectTag(this.ObjectTypeName, this.Gguid, newETag);
            return Task.CompletedTask;
        }
    }
}
