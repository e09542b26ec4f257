using System;
using System.Net;
using System.Net.Http;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestStatusException : HttpRequestException
  {
    public HttpStatusCode StatusCode { get; }
    public string ResponseBody { get; }

    public HttpRequestStatusException(Uri uri, HttpStatusCode statusCode, string responseBody = null) : base($"HTTP request to {uri.AbsoluteUri} returned {(int) statusCode} {statusCode}.")
    {
      StatusCode = statusCode;
      ResponseBody = responseBody;
    }

    /// <summary>
    /// In this form ResponseBody is not set, so it stays null.
    /// </summary>
    public HttpRequestStatusException(Uri uri, string message, HttpStatusCode statusCode, Exception innerException) : base(message + " - \"" + uri.AbsoluteUri + "\"", innerException)
    {
      StatusCode = statusCode;
    }
  }
}
