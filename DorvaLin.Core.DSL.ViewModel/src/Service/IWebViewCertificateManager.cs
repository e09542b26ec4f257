/*
 * Manages certificates for web views: it loads those of the current user, asks whether to trust
 * one, reports invalid ones and records trust.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Http;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IWebViewCertificateManager
    {
        IWebService WebService { get; }

        Task InitializeCertificatesForCurrentUserAsync();

        /// <summary>
        /// The user's decision comes back through the trust or cancel command rather than as a
        /// return value.
        /// </summary>
        void ShowShouldTrustCertificateDialog(Uri uri,
                                              byte[] rawCertificateData,
                                              ICommand trustCommand,
                                              ICommand cancelCommand);

        void ShowInvalidCertificateDialog(string message,
                                          ICommand okCommand);

        bool IsCertificateTrusted(byte[] certificate);

        Task TrustCertificateAsync(Uri trustedUri,
                                   object trustedCertificate = null);
    }
}
