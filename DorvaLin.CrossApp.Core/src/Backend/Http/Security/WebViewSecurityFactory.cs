/*
 * Builds the web view security used for web content. The constructor creates one user certificate
 * security with its storage, and every call shares it. A hosted web session gets a combined
 * security that asks the session-specific security first and falls back to the shared default.
 */
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using LorleRix.Backend.Session;

namespace DorvaLin.CrossApp.Core.Backend.Http.Security
{
    public class WebViewSecurityFactory : IWebViewSecurityFactory
    {
        /// <summary>
        /// Created once, so CreateDefault returns this same instance on every call.
        /// </summary>
        private readonly WebViewUserCertificateSecurity _defaultUserCertificateSecurity;

        public WebViewSecurityFactory(IBackendSession backendSession,
                                     IApplicationStates applicationStates,
                                     IDialogManager dialogManager,
                                     IDeviceInfoProvider deviceInfoProvider,
                                     ISessionAwareCacheManager sessionAwareCacheManager)
        {
            var storage = new WebViewUserCertificateStorage(applicationStates, sessionAwareCacheManager);
            _defaultUserCertificateSecurity = new WebViewUserCertificateSecurity(backendSession, dialogManager,
                deviceInfoProvider, storage);
        }

        public IWebViewSecurity CreateDefault()
        {
            return _defaultUserCertificateSecurity;
        }

        public IWebViewSecurity CreateForHostedWebSession(IWebHostingSession webHostingSession)
        {
            // Without a hosting session there is nothing session-specific to consult, so only the
            // default is used.
            if (webHostingSession == null)
                return CreateDefault();

            // The hosting session security comes first, so its decisions take precedence over the
            // default's.
            return new WebViewCombiningSecurity(new WebViewHostingSessionSecurity(webHostingSession),
                _defaultUserCertificateSecurity);
        }
    }
}
