/*
 * Turns an HttpResponse into a typed RestResponse<TEntityType>. On a success status with content,
 * the body is returned as the raw stream, wrapped as a StreamWithETag or BinaryResponse, or
 * deserialized from JSON. An ETag header is copied onto entities that implement IETagObject. On a
 * failure status the HTTP error message is copied, and the content type is copied in every case.
 * The protected helpers read the Location header, take its last segment or the segment after a
 * named one, strip any query string, and parse it as a GUID or build a DataObjectTag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VelreRa.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest
{
    public abstract class RestCall<TEntityType> : RestCallBase<RestResponse<TEntityType>>
    {
        /// <summary>
        /// Success means membership in the set built by AssembleSuccessStatusCodes, so adding codes
        /// there also decides whether the body is parsed; otherwise, or with null content, Entity
        /// keeps its default.
        /// </summary>
        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<TEntityType> restResponse)
        {
            if (IsStatusSuccess(httpResponse.HttpStatusCode) && httpResponse.Content != null)
            {
                restResponse.Entity = await ParseResponse(httpResponse);

                if (httpResponse.Headers.TryGetFirstValue("ETag", out string eTag)
                    && restResponse.Entity is IETagObject eTagObject)
                {
                    // A weak tag W/"abc" loses the prefix and then its quotes, giving abc; a
                    // strong "abc" also ends as abc.
                    if (eTag.StartsWith("W/", StringComparison.OrdinalIgnoreCase))
                    {
                        eTag = eTag.Substring(2);
                    }

                    eTag = eTag.Trim('"');
                    eTagObject.ETag = eTag;
                }
            }

            // IsStatusFailed is the negation of IsStatusSuccess, so any status outside the success
            // set counts as failed.
            if (IsStatusFailed(httpResponse.HttpStatusCode) && !string.IsNullOrEmpty(httpResponse.ErrorMessage))
            {
                restResponse.ErrorMessage = httpResponse.ErrorMessage;
            }

            restResponse.ContentType = httpResponse.ContentType;
        }

        /// <summary>
        /// The type checks use exact equality, so a Stream subclass such as MemoryStream as
        /// TEntityType falls through to JSON deserialization. The cast through object is needed
        /// because a generic parameter cannot be converted directly from a concrete type.
        /// </summary>
        private async Task<TEntityType> ParseResponse(HttpResponse httpResponse)
        {
            if (typeof(TEntityType) == typeof(Stream))
            {
                return (TEntityType) (object) httpResponse.Content;
            }

            if (typeof(TEntityType) == typeof(StreamWithETag))
            {
                return (TEntityType) (object) CreateETagStream(httpResponse);
            }

            if (typeof(TEntityType) == typeof(BinaryResponse))
            {
                // CreateBinaryResponse already returns object, so a single cast is enough here.
                return (TEntityType) CreateBinaryResponse(httpResponse);
            }

            return await DeserializeAsync(httpResponse.Content);
        }

        private object CreateBinaryResponse(HttpResponse httpResponse)
        {
            // For 204 No Content the content stream is ignored and an empty BinaryResponse over
            // Stream.Null is returned.
            if (httpResponse.HttpStatusCode != HttpStatusCode.NoContent)
            {
                var binaryResponse = new BinaryResponse(httpResponse.Content)
                {
                    ContentType = httpResponse.ContentType
                };

                // ContentLength is set only when the header is present and parses as a long; a
                // value such as "abc" is skipped.
                if (httpResponse.Headers.TryGetFirstValue("Content-Length", out string contentLength)
                    && long.TryParse(contentLength, out long contentLengthValue))
                {
                    binaryResponse.ContentLength = contentLengthValue;
                }

                return binaryResponse;
            }

            return new BinaryResponse(Stream.Null);
        }

        private static StreamWithETag CreateETagStream(HttpResponse httpResponse)
        {
            // A 204 response gets a StreamWithETag built without any content.
            if (httpResponse.HttpStatusCode != HttpStatusCode.NoContent)
            {
                return new StreamWithETag(httpResponse.Content);
            }

            return new StreamWithETag();
        }

        /// <summary>
        /// Runs the synchronous deserialization on the thread pool; subclasses can override it to
        /// read the stream differently.
        /// </summary>
        protected virtual async Task<TEntityType> DeserializeAsync(Stream stream)
        {
            return await Task.Run(() => Deserialize(stream));
        }

        private TEntityType Deserialize(Stream stream)
        {
            // Disposing this StreamReader also closes the response stream it wraps, so the content
            // cannot be read again after deserializing.
            using (var textReader = new StreamReader(stream, JsonEncoding))
            using (var jsonReader = new JsonTextReader(textReader))
            {
                try
                {
                    return DeserializeResponse(jsonReader);
                }
                catch (JsonReaderException e)
                {
                    // Only reader errors become MalformedResponseException; a
                    // JsonSerializationException, for example from a type mismatch, propagates
                    // unchanged.
                    throw new MalformedResponseException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Uses the shared static serializer from RestCallBase, which limits nesting to 1024
        /// levels.
        /// </summary>
        protected virtual TEntityType DeserializeResponse(JsonReader jsonReader)
        {
            return JsonSerializer.Deserialize<TEntityType>(jsonReader);
        }

        /// <summary>
        /// HasSucceeded is fixed here from the same success set that ProcessResponseAsync consults
        /// later.
        /// </summary>
        protected override RestResponse<TEntityType> CreateResponseObject(HttpStatusCode httpStatusCode)
        {
            return new RestResponse<TEntityType>(httpStatusCode, IsStatusSuccess(httpStatusCode));
        }

        /// <summary>
        /// Returns null when no GUID can be parsed from Location. The ETag loses its quotes but,
        /// unlike in ProcessResponseAsync, a W/ prefix is kept.
        /// </summary>
        protected DataObjectTag ReadDataObjectTagFromResponseLocation(HttpResponse httpResponse, ObjectTypeName objectTypeName)
        {
            GUID objectGuid = ReadDataObjectGuidFromResponseLocation(httpResponse);
            if (objectGuid == null)
            {
                return null;
            }

            string eTag = null;
            if (httpResponse.Headers.TryGetFirstValue("ETag", out eTag))
            {
                if (!string.IsNullOrEmpty(eTag))
                {
                    eTag = eTag.Trim('"');
                }
            }

            return new DataObjectTag(objectTypeName, objectGuid, eTag);
        }

        protected GUID ReadDataObjectGuidFromResponseLocation(HttpResponse httpResponse)
        {
            GUID guid;
            if (!GUID.TryParse(ReadLastPathSegmentFromResponseLocation(httpResponse), out guid))
            {
                return null;
            }

            return guid;
        }

        /// <summary>
        /// Example: a Location of ".../items/5f3c?x=1" with afterPathSegment "items" yields the
        /// segment "5f3c", which is then parsed as a GUID.
        /// </summary>
        protected GUID ReadDataObjectGuidFromResponseLocation(HttpResponse httpResponse, string afterPathSegment)
        {
            GUID guid;
            if (!GUID.TryParse(ReadSubsequentPathSegmentFromResponseLocation(httpResponse, afterPathSegment), out guid))
            {
                return null;
            }

            return guid;
        }

        protected string ReadLastPathSegmentFromResponseLocation(HttpResponse httpResponse)
        {
            string location;
            if (!httpResponse.Headers.TryGetFirstValue("Location", out location)
                || string.IsNullOrEmpty(location))
            {
                return null;
            }

            return RemoveQueryParameterFromPathSegment(location.Split('/').LastOrDefault());
        }

        protected string ReadSubsequentPathSegmentFromResponseLocation(HttpResponse httpResponse, string afterPathSegment)
        {
            string location;
            if (!httpResponse.Headers.TryGetFirstValue("Location", out location)
                || string.IsNullOrEmpty(location))
            {
                return null;
            }

            var pathSegments = location.Split('/');
            // The first case-insensitive match that has a following segment wins. A match in the
            // last position is skipped, and null is returned if no later match exists.
            for (int i = 0; i < pathSegments.Length; i++)
            {
                if (pathSegments[i].Equals(afterPathSegment, StringComparison.OrdinalIgnoreCase)
                    && i < pathSegments.Length - 1)
                {
                    return RemoveQueryParameterFromPathSegment(pathSegments[i + 1]);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a null or empty segment; otherwise cuts everything from the first '?'.
        /// </summary>
        private string RemoveQueryParameterFromPathSegment(string pathSegment)
        {
            if (string.IsNullOrEmpty(pathSegment))
            {
                return null;
            }

            int queryStart = pathSegment.IndexOf('?');
            if (queryStart >= 0)
            {
                pathSegment = pathSegment.Remove(queryStart);
            }

            return pathSegment;
        }
    }
}
