/*
 * Reports an HTTP request that failed for lack of a connection, naming the absolute URI and
 * keeping the cause as the inner exception.
 */
using System;
using System.Net.Http;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestNoConnectionException : HttpRequestException
  {
    public HttpRequestNoConnectionException(Uri uri, Exception innerException) : base("HTTP request to " + uri.AbsoluteUri + " was failed because of no connection.", innerException)
    {
    }
  }
}
