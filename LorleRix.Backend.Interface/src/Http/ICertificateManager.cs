/*
 * Declares certificate handling for server connections: loading certificates for a login, trusting
 * one for a URI, adding custom verification to an HttpClientHandler, checking a server's
 * certificate and asking the user through a two-command dialog. The checks are generic over the
 * certificate type, and fetching one needs a reference type. CertificateChanged lets callers react
 * to a changed server certificate.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Http;

namespace LorleRix.Backend.Interface.Http
{
    public interface ICertificateManager
    {
        Task InitializeCertificatesForUserAsync(ILoginData loginData, bool forAllServers = false);

        Task TrustCertificateAsync(Uri trustedUri, object trustedCertificate = null);

        void SetupHandlerForCustomVerification(HttpClientHandler clientHandler);

        void ClearLoadedCertificatesIfNeeded(ILoginData loginData);

        Task CheckServerCertificate(ILoginData loginData);

        bool IsCertificateTrusted(byte[] certificate);

        Task<CertificateCheckResult> CheckCertificateAsync(ILoginData loginData);

        bool ShouldRestartAppOnSslErrorAfterLogin { get; }

        void HandleCertificateChangedOnServer(EventArgs eventArgs = null);

        event EventHandler CertificateChanged; 

        Task ShowTrustSslDialog(byte[] rawCertificateData, 
            string firstPageMessage,
            string secondPageMessage,
            ICommand trustCommand,
            ICommand cancelCommand);

        Task<TCertificateType> GetCertificateFromServerAsync<TCertificateType>(Uri hostUri) where TCertificateType : class;

        bool IsHostnameValid<TCertificateType>(string connectedHostname, TCertificateType certificate);

        bool IsExpirationDateValid<TCertificateType>(TCertificateType certificate);
    }

    /// <summary>
    /// Gives HRESULT values readable names; unchecked is needed because each hex literal exceeds
    /// int.MaxValue and would not otherwise fit the int base type.
    /// </summary>
    internal enum WindowsHresultCodes : int
    {
        HostNameVerificationFailed = unchecked((int)0x80072F06),
        CertPathVerificationFailed = unchecked((int)0x80072F0D),
        CertificateNotTrusted = unchecked((int)0x80131501),
        CertificateExpired = unchecked((int)0x80072F05)
    }
}
