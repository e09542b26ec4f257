using System;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Interface.DeviceInfo;

using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Layout.Dialog;

using LorleRix.Backend.Http.ServerCertificates;
using LorleRix.Backend.Session;

namespace DorvaLin.CrossApp.Core.Backend.Http.Security
{
	/// <summary>
	/// Decides whether web views may load content from a host and its certificate, and asks the
	/// user when no stored decision applies. Decisions are keyed by "host:port", so different ports
	/// on the same host are judged separately.
	/// </summary>
	internal class WebViewUserCertificateSecurity : IWebViewSecurity
	{
		private readonly IBackendSession _backendSession;
		private readonly IDialogManager _dialogManager;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IWebViewUserCertificateStorage _certificateStorage;

		public WebViewUserCertificateSecurity(IBackendSession backendSession, IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider,
			IWebViewUserCertificateStorage certificateStorage)
		{
			_backendSession = backendSession;
			_dialogManager = dialogManager;
			_deviceInfoProvider = deviceInfoProvider;
			_certificateStorage = certificateStorage;
		}

		public WebViewSecurityAction GetActionForHost(string host, int port)
		{
			// The backend's own host and port are always allowed, before any stored denial is
			// checked. The host is compared case-insensitively and the port must match exactly.
			if (IsUriOnBackendServer(host, port))
			{
				return WebViewSecurityAction.Allow;
			}

			return WasUriPreviouslyDenied(host, port) ? WebViewSecurityAction.Deny : WebViewSecurityAction.Default;
		}

		private bool IsUriOnBackendServer(string host, int port)
		{
			return string.Equals(host, _backendSession.HttpSession.ServerHost, StringComparison.OrdinalIgnoreCase)
				&& port == _backendSession.HttpSession.ServerPort;
		}

		private bool WasUriPreviouslyDenied(string host, int port)
		{
			var hostKey = $@"{host}:{port}";
			return _certificateStorage.IsHostDisallowed(hostKey);
		}

		public WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash)
		{
			// Not supported
			return WebViewSecurityAction.Default;
		}

		public WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate)
		{
			var hostKey = $@"{host}:{port}";
			return GetActionForCertificate(hostKey, serverCertificate);
		}

		/// <summary>
		/// Evaluation order: a certificate with no issues is allowed; a host that was denied
		/// earlier is refused; a stored configuration that ignores every current issue and trusts the
		/// presented thumbprint allows the request. Anything else needs a prompt.
		/// </summary>
		private WebViewSecurityAction GetActionForCertificate(string hostKey, ServerCertificate serverCertificate)
		{
			if (!serverCertificate.Issues.Any())
			{
				// No external UI required, we just proceed, assuming the control will do the right thing.
				return WebViewSecurityAction.Allow;
			}

			if (_certificateStorage.IsHostDisallowed(hostKey))
			{
				// When the host is found to be disallowed, we act prior to prompting our custom UI, and simply stop the request.
				return WebViewSecurityAction.Deny;
			}

			// If a server trust configuration stored on this device allows the server certificate that was presented
			// straight away, we also don't need to do anything.
			ServerTrustConfiguration storedConfiguration;
			// Every issue must be covered. For example, if the stored configuration ignores one
			// issue and the certificate also has a second, the user is asked again.
			if (_certificateStorage.TryGetServerTrustConfiguration(hostKey, out storedConfiguration) &&
				!serverCertificate.Issues.Except(storedConfiguration.IgnoredIssues).Any() &&
				string.Equals(storedConfiguration.TrustedThumbprint, ServerTrustConfiguration.FromServerCertificate(serverCertificate).TrustedThumbprint,
					StringComparison.OrdinalIgnoreCase))
			{
				return WebViewSecurityAction.Allow;
			}

			// We don't show UI here, we do it in process using a task continuation later.
			return WebViewSecurityAction.Default;
		}

		public async Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate)
		{
			var hostKey = $@"{host}:{port}";
			var checkAction = GetActionForCertificate(hostKey, serverCertificate);

			// The check runs again here, so a decision stored while this request waited is used
			// without asking the user a second time.
			if (checkAction != WebViewSecurityAction.Default)
			{
				// No further handling required, as prompting is only really required when the action is eventually
				// decided to be WebViewSecurityAction.Default.
				return checkAction;
			}

			// Load the server trust configuration that we have stored, so the UI can show it (in case the user wishes
			// to restore defaults)
			if (!_certificateStorage.TryGetServerTrustConfiguration(hostKey, out var serverTrustConfiguration))
			{
				// A null configuration means nothing has been stored for this host yet.
				serverTrustConfiguration = null;
			}

			var certaintyConfirmationRequester = new HttpConnectionApprovalRequester(_dialogManager, _deviceInfoProvider,
				Strings.CancelButtonCaption);

			// The endpoint shown to the user always uses https with the given host and port.
			var backendEndpoint = new UriBuilder("https", host, port).Uri;
			var allowed = await certaintyConfirmationRequester.RequestWebViewServerTrustApprovalAsync(serverCertificate, backendEndpoint,
				serverTrustConfiguration);
			if (allowed)
			{
				// The user said it's okay to proceed, communicate this downwards to the connection layer.
				var updatedServerTrustConfiguration = ServerTrustConfiguration.FromServerCertificate(serverCertificate);
				// Accepting stores a configuration built from the presented certificate. This
				// replaces any earlier entry for the host, so the issues it now ignores are
				// exactly the current ones.
				_certificateStorage.SetServerTrustConfiguration(hostKey, updatedServerTrustConfiguration);

				// The thumbprint is trusted only when it is non-empty and differs from the stored
				// one, compared case-insensitively. For example, "AB12" against "ab12" counts as
				// the same and is skipped.
				var updateIsCertificateTrusted =
						// Don't need to update the trust setting if it already matches
						!string.Equals(serverTrustConfiguration?.TrustedThumbprint, updatedServerTrustConfiguration.TrustedThumbprint,
						StringComparison.OrdinalIgnoreCase) &&
						// Only update if it's not null
						!string.IsNullOrEmpty(updatedServerTrustConfiguration.TrustedThumbprint);
				if (updateIsCertificateTrusted)
				{
					_certificateStorage.TrustCertificate(hostKey, updatedServerTrustConfiguration.TrustedThumbprint);
				}
			}
			else
			{
				// Don't waste any time and prevent more prompting for this host, next attempt will just simply fail.
				_certificateStorage.SetHostDisallowed(hostKey);
			}

			return allowed ? WebViewSecurityAction.Allow : WebViewSecurityAction.Deny;
		}

		public bool TryGetClientCertificate(string host, int? port, out DorvaLin.Core.Framework.Common.Cryptography.ICrossCertificateWithPrivateKey clientCertificate)
		{
			clientCertificate = null;
			return false;
		}

		public bool TryGetCredentials(string host, int? port, out WebCredentials credentials)
		{
			credentials = null;
			return false;
		}
	}
}
