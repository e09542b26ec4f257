/*
 * Saves a data object with a PUT to its type and GUID, guarded by an If-Match on its ETag. It
 * returns a tag that carries the new ETag from the response.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/{Gguid}")]
    [HttpMethodPut("DataObject")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpHeader("if-match", "\"{ETag}\"")]
    [QueryFlag("tag-as-recently-used", "TagAsRecentlyUsed")]
    public class UpdateDataObjectRestCall : XrmRestCall<DataObjectTag> 
    {
        public UpdateDataObjectRestCall(IDataObject dataObject)
        {
            // Throws ArgumentException unless the object, its GGUID and its type name are all
            // present, since the path and the result tag are built from them.
            if (dataObject == null || dataObject.GGUID == null || (UpperCaseString)dataObject.ObjectTypeName == null)
                throw new ArgumentException();

            DataObject = dataObject;
        }

        private IDataObject DataObject { get; }

        private string ObjectType { get { return (string)DataObject.ObjectTypeName; } }

        private string Gguid { get { return DataObject.GGUID; } }

        private string ETag { get{ return DataObject.ETag; } }

        public bool TagAsRecentlyUsed { get; set; }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
        {
            string etag;
            // The quotes around an ETag header value are trimmed, so "abc" becomes abc. A missing
            // header leaves etag null, and an empty one leaves it empty.
            if (httpResponse.Headers.TryGetValue("ETag", out etag) && !String.IsNullOrEmpty(etag))
                etag = etag.Trim('"');

            restResponse.Entity = new DataObjectTag((ObjectTypeName)ObjectType, (GUID)Gguid, etag);

            return Task.FromResult(true);
        }
    }
}
