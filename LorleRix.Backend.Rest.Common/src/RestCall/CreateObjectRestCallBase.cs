/*
 * Shared base for create calls. It POSTs Object as JSON to type/{ObjectTypeName}, accepts 201
 * Created as success, and turns the response headers into an object tag. The new id comes from the
 * last Location segment and the version from the ETag header. Subclasses supply only
 * CreateObjectTag, because the status and response handling are sealed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;

using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;


namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpMethodPost(nameof(Object))]
    [RestPath("type/{ObjectTypeName}")]
    public abstract class CreateObjectRestCallBase<T, TObjectTag> : XrmRestCall<TObjectTag> 
        where T : IReferableObject
        where TObjectTag : class, IReferableObjectTag
    {
        public T Object { get; }
        /// <summary>
        /// Read through Object on each access, so Object must be non-null whenever this is read.
        /// </summary>
        public string ObjectTypeName => (string)Object.ObjectTypeName;

        protected CreateObjectRestCallBase(T @object)
        {
            Object = @object;
        }

        /// <summary>
        /// Adds Created to whatever the base accepts, so a 201 reply counts as success.
        /// </summary>
        protected sealed override void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
        {
            base.AssembleSuccessStatusCodes(successStatusCodes);
            successStatusCodes.Add(HttpStatusCode.Created);
        }

        protected sealed override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<TObjectTag> restResponse)
        {
            var guid = ReadDataObjectGuidFromResponse(httpResponse);

           // When no id can be read, the entity is set to null and the task result is false, and
           // CreateObjectTag is not called.
           if(string.IsNullOrEmpty(guid)) 
           {
               restResponse.Entity = default(TObjectTag);
               return Task.FromResult(false);
           }

            var etag = string.Empty;
            // Surrounding double quotes are trimmed, so a quoted ETag such as "5" becomes 5.
            if(httpResponse.Headers.TryGetValue("ETag", out etag) && 
                !string.IsNullOrEmpty(etag))
                etag = etag.Trim('\"');

            restResponse.Entity = CreateObjectTag((GUID)guid, etag);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Called only with a non-empty id read from the Location header.
        /// </summary>
        protected  abstract TObjectTag CreateObjectTag(GUID guid, string etag);

        static string ReadDataObjectGuidFromResponse(HttpResponse httpResponse)
        {
            string guidString;

            if (httpResponse.Headers.TryGetValue("Location", out guidString))
            {
                // Remove the URL prefix and extract the gguid
                guidString = guidString.Split('/').Last();

                // A trailing query string is cut off, so .../type/ADDRESS/ABC123?x=1 first gives
                // ABC123?x=1 and then ABC123.
                var indexOfQuestionMark = guidString.IndexOf('?');
                if (indexOfQuestionMark >= 0)
                    guidString = guidString.Remove(indexOfQuestionMark);

                return guidString;
            }

            // A missing Location header yields null, which ProcessResponseAsync treats as no
            // object created.
            return null;
        }
    }
}
