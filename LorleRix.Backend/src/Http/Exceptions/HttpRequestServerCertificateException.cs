/*
 * Reports a server certificate problem on a URI and carries the ServerCertificate involved, so
 * callers can read its certificate and trust issues.
 * ServerTrustConfiguration.FromServerCertificate can turn that into a trust setting.
 */
using System;
using System.Net.Http;
using LorleRix.Backend.Http.ServerCertificates;

namespace LorleRix.Backend.Http.Exceptions
{
  public class HttpRequestServerCertificateException : HttpRequestException
  {
    public ServerCertificate ServerCertificate { get; }

    public HttpRequestServerCertificateException(Uri uri, ServerCertificate serverCertificate, Exception innerException) : base("A server certificate problem occurred on " + uri.AbsoluteUri + ".", innerException)
    {
      ServerCertificate = serverCertificate;
    }
  }
}
