using System.Net;
using System.Threading.Tasks;
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest
{
    /// <summary>
    /// Represents a rest call without a response payload.
    /// </summary>
    public abstract class RestCall : RestCallBase<RestResponse>
    {
        /// <summary>
        /// Processes the raw http response to a rest api response.
        /// </summary>
        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse restResponse)
        {
            // The error message is copied only for failed status codes and only when it is not
            // empty, so a successful response never carries an error text.
            if (IsStatusFailed(httpResponse.HttpStatusCode) && !string.IsNullOrEmpty(httpResponse.ErrorMessage))
                restResponse.ErrorMessage = httpResponse.ErrorMessage;

            // Nothing here is asynchronous, so an already completed task is returned.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Success is decided by the status code alone, when the response object is created before
        /// processing.
        /// </summary>
        protected override RestResponse CreateResponseObject(HttpStatusCode httpStatusCode)
        {
            return new RestResponse(httpStatusCode, IsStatusSuccess(httpStatusCode));
        }
    }
}
