/*
 * Reports a failed HTTP connection, building the message from the URI's absolute form and an issue
 * text, and keeping the cause as the inner exception.
 */
using System;
using System.Net.Http;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestConnectionException : HttpRequestException
  {
    public HttpRequestConnectionException(Uri uri, string issue, Exception innerException) : base("HTTP connection to " + uri.AbsoluteUri + " was failed: " + issue, innerException)
    {
    }
  }
}
