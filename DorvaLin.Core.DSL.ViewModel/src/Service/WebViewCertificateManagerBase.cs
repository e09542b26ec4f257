using VelreRa.Caching;
using VelreRa.Http;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// This base class manages certificates and validation dialogs when it comes to trusted certificates.
    /// It manages certificates for a specific user.
    /// Use this class as base when you need management for a web service.
    /// </summary>
    public abstract class WebViewCertificateManagerBase : IWebViewCertificateManager
    {
        private readonly ISession _session;
        private readonly SessionAwareSingleValueCache<bool> _sessionInitializedCache;

        protected ICertificateManager CertificateManager { get; }
        protected IDialogManager DialogManager { get; }
        public IWebService WebService => _session?.LoginData?.WebService;

        protected WebViewCertificateManagerBase(ICertificateManager certificateManager, IDialogManager dialogManager, ISession session, SessionAwareSingleValueCache<bool> sessionInitializedCache)
        {
            _session = session;
            _sessionInitializedCache = sessionInitializedCache;
            CertificateManager = certificateManager;
            DialogManager = dialogManager;
        }

        /// <summary>
        /// Runs at most once for each cached session value and does nothing while no one is logged
        /// in.
        /// </summary>
        public async Task InitializeCertificatesForCurrentUserAsync()
        {
            if (_sessionInitializedCache.IsSet || _session?.LoginData == null)
            {
                return;
            }

            // Set it before the call to the server completes to prevent requests after the user has already logged out again.
            _sessionInitializedCache.Value = true;

            await CertificateManager.InitializeCertificatesForUserAsync(_session.LoginData, true);
        }

        /// <summary>
        /// This method will show a dialog with information on how to trust the certificate.
        /// </summary>
        public void ShowShouldTrustCertificateDialog(Uri uri, byte[] rawCertificateData,
            ICommand trustCommand, ICommand cancelCommand)
        {
            CertificateManager.ShowTrustSslDialog(rawCertificateData, Strings.TrustSelfSignedCertificateMessageFirstPageForWebWidget, Strings.TrustSelfSignedCertificateMessageSecondPageForWebWidget, trustCommand, cancelCommand);
        }

        public void ShowInvalidCertificateDialog(string message, ICommand okCommand)
        {
            // The fixed error text comes first and the caller's detail follows after a blank line.
            var dialogModel = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.InvalidSSLCertificateErrorMessage + "\n\n" + message)
                .WithPositiveAction(Strings.DialogOkButtonText, okCommand).Build();

            DialogManager.ShowDialog(dialogModel);
        }

        /// <summary>
        /// This method will cause a validation check for a certificate.
        /// </summary>
        public bool IsCertificateTrusted(byte[] certificate)
        {
            return CertificateManager.IsCertificateTrusted(certificate);
        }

        /// <summary>
        /// This method will cause the given certificate to be trusted.
        /// </summary>
        public async Task TrustCertificateAsync(Uri trustedUri, object trustedCertificate = null)
        {
            await CertificateManager.TrustCertificateAsync(trustedUri, trustedCertificate);
        }
    }
}
