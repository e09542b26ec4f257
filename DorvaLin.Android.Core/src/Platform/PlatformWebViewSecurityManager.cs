using System;
using System.Threading.Tasks;
using Android.Net.Http;
using Android.Webkit;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Android.Core.Platform.Http;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Common.Web.Security;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// Answers the security requests of the embedded web views (HtmlFrameView, WebAppHostView) from the web view
    /// security their view model hands them: server certificate errors, HTTP authentication and client certificates.
    /// </summary>
    public static class PlatformWebViewSecurityManager
    {
        private static readonly ILogger Logger = LogManager.Get("PlatformWebViewSecurityManager");

        /// <summary>
        /// A certificate the security allows lets the page proceed. Where it has no decision yet, it is asked for an
        /// approval (the user is asked); the callers cancel the load meanwhile, and once the certificate is approved
        /// the web frame loads again, now allowed by the stored decision. A denied certificate is refused.
        /// </summary>
        public static void HandleSslError(IWebFrameView webFrameView, IWebViewSecurity security, SslErrorHandler handler, SslError error)
        {
            if (security == null || !Uri.TryCreate(error?.Url, UriKind.Absolute, out var uri))
            {
                handler.Cancel();
                return;
            }

            var serverCertificate = ServerCertificateLoader.GetCertificateFromError(uri, error);
            if (serverCertificate == null)
            {
                handler.Cancel();
                return;
            }

            switch (security.GetActionForCertificate(uri.Host, uri.Port, serverCertificate))
            {
                case WebViewSecurityAction.Allow:
                    handler.Proceed();
                    return;
                case WebViewSecurityAction.Deny:
                    handler.Cancel();
                    return;
            }

            RequestApprovalAndReloadAsync(webFrameView, security, uri, serverCertificate).Forget();
        }

        private static async Task RequestApprovalAndReloadAsync(IWebFrameView webFrameView, IWebViewSecurity security, Uri uri, ServerCertificate serverCertificate)
        {
            try
            {
                var action = await security.RequestApprovalAsync(uri.Host, uri.Port, serverCertificate);
                if (action == WebViewSecurityAction.Allow)
                {
                    webFrameView?.Reload();
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Failed asking for approval of the certificate of \"{uri.Host}:{uri.Port}\".", e);
            }
        }

        /// <summary>
        /// Answers with the credentials the security holds for the host, else cancels the request.
        /// </summary>
        public static void HandleAuthRequest(IWebViewSecurity security, HttpAuthHandler handler, string host)
        {
            if (security != null && security.TryGetCredentials(host, null, out var credentials))
            {
                handler.Proceed(credentials.Username, credentials.Password);
                return;
            }

            handler.Cancel();
        }

        /// <summary>
        /// Answers with the client certificate (and its private key) the security holds for the host and port, else
        /// cancels the request.
        /// </summary>
        public static void HandleClientCertificateRequest(IWebViewSecurity security, ClientCertRequest request)
        {
            if (security == null ||
                !security.TryGetClientCertificate(request.Host, request.Port, out var clientCertificate) ||
                !clientCertificate.PrivateKey.TryGetAs<Java.Security.IPrivateKey>(out var privateKey) ||
                !clientCertificate.TryGetAs<Java.Security.Cert.X509Certificate>(out var certificate))
            {
                request.Cancel();
                return;
            }

            request.Proceed(privateKey, new[] { certificate });
        }
    }
}
