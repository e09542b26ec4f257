/*
 * Describes which server certificate to accept: a pinned thumbprint plus the set of trust issues
 * to ignore.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.Backend.Http.ServerCertificates
{
  public class ServerTrustConfiguration
  {
    public string TrustedThumbprint { get; }
    public IReadOnlyCollection<ServerCertificateTrustIssue> IgnoredIssues { get; }
    
    public static ServerTrustConfiguration FromTrustedThumbprint(string trustedThumbprint)
    {
      // Pinning a thumbprint this way ignores only the UnknownAuthority issue.
      return new ServerTrustConfiguration(trustedThumbprint, new []{ServerCertificateTrustIssue.UnknownAuthority});
    }

    public static ServerTrustConfiguration FromTrustedThumbprintAndIgnoredIssues(string trustedThumbprint, IEnumerable<ServerCertificateTrustIssue> ignoredIssues)
    {
      return new ServerTrustConfiguration(trustedThumbprint, ignoredIssues.ToArray());
    }

    public static ServerTrustConfiguration FromServerCertificate(ServerCertificate serverCertificate)
    {
      // The thumbprint is pinned only when the certificate's issues include UnknownAuthority;
      // otherwise it is null, and all of the certificate's issues are still stored as ignored.
      return new ServerTrustConfiguration(serverCertificate.Issues.Contains(ServerCertificateTrustIssue.UnknownAuthority) ? serverCertificate.Certificate.Thumbprint : null, serverCertificate.Issues);
    }
    
    internal ServerTrustConfiguration(string trustedThumbprint, IReadOnlyCollection<ServerCertificateTrustIssue> ignoredIssues)
    {
      TrustedThumbprint = trustedThumbprint;
      IgnoredIssues = ignoredIssues;
    }
  }
}
