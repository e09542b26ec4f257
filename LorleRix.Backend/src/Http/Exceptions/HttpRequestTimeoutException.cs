/*
 * Reports that an HTTP request to a URI timed out, and keeps the cause as the inner exception.
 */
using System;
using System.Net.Http;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestTimeoutException : HttpRequestException
  {
    public HttpRequestTimeoutException(Uri uri, Exception innerException) : base("HTTP request to " + uri.AbsoluteUri + " timed out.", innerException)
    {
    }
  }
}
