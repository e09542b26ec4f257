/*
 * Contract for per-host web-view certificate state, keyed by host key: a disallowed flag, a trust
 * configuration lookup and setter, and a call that records a trusted thumbprint.
 */
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Backend.Http.Security;

internal interface IWebViewUserCertificateStorage
{
    bool IsHostDisallowed(string hostKey);

    void SetHostDisallowed(string hostKey);

    bool TryGetServerTrustConfiguration(string hostKey, out ServerTrustConfiguration? serverTrustConfiguration);

    void SetServerTrustConfiguration(string hostKey, ServerTrustConfiguration serverTrustConfiguration);

    void TrustCertificate(string hostKey, string thumbprint);
}
