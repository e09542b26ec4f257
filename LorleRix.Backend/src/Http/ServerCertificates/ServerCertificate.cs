/*
 * Pairs an X.509 certificate with the trust issues found for it, as carried by
 * HttpRequestServerCertificateException and read by
 * ServerTrustConfiguration.FromServerCertificate.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace LorleRix.Backend.Http.ServerCertificates
{
  public class ServerCertificate
  {
    public X509Certificate2 Certificate { get; }
    public IReadOnlyCollection<ServerCertificateTrustIssue> Issues { get; }

    public ServerCertificate(X509Certificate2 certificate, IReadOnlyCollection<ServerCertificateTrustIssue> issues)
    {
      Certificate = certificate;
      Issues = issues;
    }
  }
}
