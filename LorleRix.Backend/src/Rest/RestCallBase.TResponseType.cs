/*
 * Builds a response in two steps: CreateResponseAsync asks the subclass for a response object
 * keyed by status code, then lets it fill that object from the HTTP response. A status counts as
 * success if it is in the set from AssembleSuccessStatusCodes, 200 and 204 by default.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest
{
    public abstract class RestCallBase<TResponseType> : RestCallBase
    {
        protected abstract TResponseType CreateResponseObject(HttpStatusCode httpStatusCode);
        protected abstract Task ProcessResponseAsync(HttpResponse httpResponse, TResponseType restResponse);

        public async Task<TResponseType> CreateResponseAsync(HttpResponse httpResponse)
        {
            TResponseType restResponse = CreateResponseObject(httpResponse.HttpStatusCode);
            await ProcessResponseAsync(httpResponse, restResponse);

            return restResponse;
        }

        protected bool IsStatusFailed(HttpStatusCode httpStatusCode)
        {
            return !IsStatusSuccess(httpStatusCode);
        }

        protected bool IsStatusSuccess(HttpStatusCode httpStatusCode)
        {
            return GetSuccessStatusCodes().Contains(httpStatusCode);
        }

        private ISet<HttpStatusCode> GetSuccessStatusCodes()
        {
            // A new set is built on every check, so an override's result is never cached.
            var successStatusCodes = new HashSet<HttpStatusCode>();
            AssembleSuccessStatusCodes(successStatusCodes);

            return successStatusCodes;
        }

        /// <summary>
        /// An override that does not call the base method drops 200 and 204 from the success set.
        /// </summary>
        protected virtual void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
        {
            successStatusCodes.Add(HttpStatusCode.OK);
            successStatusCodes.Add(HttpStatusCode.NoContent);
        }
    }
}
