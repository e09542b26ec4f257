/*
 * Supplies the web view's default security policy based on user certificate trust. The constructor
 * builds one certificate storage backed by the application states and the session-aware cache. It
 * wraps that storage in a single WebViewUserCertificateSecurity, which Default returns on every
 * access.
 */
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Setting;

using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Layout.Dialog;

using LorleRix.Backend.Session;

namespace DorvaLin.CrossApp.Core.Backend.Http.Security
{
	public class WebViewDefaultUserCertificateSecurityProvider : IWebViewDefaultSecurityProvider
	{
		private readonly WebViewUserCertificateSecurity _defaultUserCertificateSecurity;

		public IWebViewSecurity Default => _defaultUserCertificateSecurity;

		public WebViewDefaultUserCertificateSecurityProvider(IBackendSession backendSession, IApplicationStates applicationStates, 
			IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider, ISessionAwareCacheManager sessionAwareCacheManager)
		{
			// All hosts share this one storage, so stored trust decisions and denied hosts stay
			// visible for as long as this provider lives.
			var certificateStorage = new WebViewUserCertificateStorage(applicationStates, sessionAwareCacheManager);
			_defaultUserCertificateSecurity = new WebViewUserCertificateSecurity(backendSession, dialogManager, deviceInfoProvider, certificateStorage);
		}
	}
}
