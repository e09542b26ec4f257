/*
 * Reports a security problem on a URI as an HTTP request failure, and keeps the cause as the inner
 * exception.
 */
using System;
using System.Net.Http;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestSecurityException : HttpRequestException
  {
    public HttpRequestSecurityException(Uri uri, Exception innerException) : base("A security problem occurred on " + uri.AbsoluteUri + ".", innerException)
    {
    }
  }
}
