/*
 * Holds the outcome of a REST call. The status code and success flag are fixed at construction.
 * The error message, and in the generic form the parsed entity and content type, are set later
 * during response processing.
 */
using System.Net;
using VelreRa.Storage;

namespace LorleRix.Backend.Rest
{
    public class RestResponse
    {
        public HttpStatusCode StatusCode { get; }
        public string ErrorMessage { get; set; }
        public bool HasSucceeded { get; }

        public RestResponse(HttpStatusCode httpStatusCode, bool hasSucceeded)
        {
            StatusCode = httpStatusCode;
            HasSucceeded = hasSucceeded;
        }
    }

    public class RestResponse<TResponseType> : RestResponse
    {
        public TResponseType Entity { get; set; }
        public ContentType ContentType { get; set; }

        public RestResponse(HttpStatusCode httpStatusCode, bool hasSucceeded) : base(httpStatusCode, hasSucceeded)
        {
        }
    }
}
