using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using VelreRa.Http;

namespace VelreRa.Rest
{
    /// <summary>
    /// A rest call whose answer carries no entity.
    /// </summary>
    public abstract class RestCall : RestCallBase<RestResponse>
    {
        protected override RestResponse CreateResponseObject(HttpStatusCode httpStatusCode)
        {
            return new RestResponse(httpStatusCode, IsStatusSuccess(httpStatusCode));
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse restResponse)
        {
            return Task.FromResult(0);
        }
    }

    /// <summary>
    /// A rest call whose answer is read into an entity: the body stream itself, a stream with its
    /// ETag, or the JSON body deserialized. An entity that has an ETag gets the answer's ETag.
    /// </summary>
    public abstract class RestCall<TEntityType> : RestCallBase<RestResponse<TEntityType>>
    {
        protected override RestResponse<TEntityType> CreateResponseObject(HttpStatusCode httpStatusCode)
        {
            return new RestResponse<TEntityType>(httpStatusCode, IsStatusSuccess(httpStatusCode));
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<TEntityType> restResponse)
        {
            if (!IsStatusSuccess(httpResponse.HttpStatusCode) || httpResponse.Content == null)
            {
                return;
            }

            restResponse.Entity = await ParseResponseAsync(httpResponse);

            if (restResponse.Entity is IETagObject eTagObject
                && httpResponse.Headers.TryGetValue("ETag", out var eTag)
                && eTag != null)
            {
                // A weak tag W/"abc" and a strong "abc" both give abc.
                if (eTag.StartsWith("W/", StringComparison.OrdinalIgnoreCase))
                {
                    eTag = eTag.Substring(2);
                }

                eTagObject.ETag = eTag.Trim('"');
            }
        }

        private async Task<TEntityType> ParseResponseAsync(HttpResponse httpResponse)
        {
            if (typeof(TEntityType) == typeof(Stream))
            {
                return (TEntityType)(object)httpResponse.Content;
            }

            if (typeof(TEntityType) == typeof(StreamWithETag))
            {
                var streamWithETag = httpResponse.HttpStatusCode == HttpStatusCode.NoContent
                    ? new StreamWithETag()
                    : new StreamWithETag(httpResponse.Content);
                return (TEntityType)(object)streamWithETag;
            }

            return await DeSerializeAsync<TEntityType>(httpResponse.Content);
        }
    }
}
