/*
 * Represents an HTTP 401 Unauthorized failure for a URI, with an optional reason kept beside the
 * status message.
 */
using System;
using System.Net;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestAuthenticationException : HttpRequestStatusException
  {
    public string Reason { get; }
    public HttpRequestAuthenticationException(Uri uri, string reason = null) : base(uri, HttpStatusCode.Unauthorized, null)
    {
      Reason = reason;
    }
  }
}
