using System.Net;

namespace VelreRa.Rest
{
    /// <summary>
    /// The outcome of a rest call: the status and whether the call counts it as success.
    /// </summary>
    public class RestResponse
    {
        public HttpStatusCode StatusCode { get; }

        public bool HasSucceeded { get; }

        public RestResponse(HttpStatusCode statusCode, bool hasSucceeded)
        {
            StatusCode = statusCode;
            HasSucceeded = hasSucceeded;
        }
    }

    /// <summary>
    /// The outcome of a rest call with the entity read from the answer.
    /// </summary>
    public class RestResponse<TEntityType> : RestResponse
    {
        public TEntityType Entity { get; set; }

        public RestResponse(HttpStatusCode statusCode, bool hasSucceeded)
            : base(statusCode, hasSucceeded)
        {
        }
    }
}
