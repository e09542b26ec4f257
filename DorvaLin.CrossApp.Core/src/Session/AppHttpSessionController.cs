/*
 * Handles HTTP authentication and server-certificate failures for one app session, and supplies
 * the `HttpEndpoint` and REST API paths its HTTP and REST sessions use. A failed request enters a
 * per-kind failure queue: the first caller works out a resolution through dialogs,
 * re-authentication, an OAuth page or a password page, and concurrent callers wait for that same
 * resolution. Accepted credentials or trust replace the shared `_sessionEndpoint` and
 * `_sessionAuthentication`, are usually persisted under `_sessionId`, and `CreateEndpoint` then
 * rebuilds `Endpoint` from them. Logging out invalidates both queues so that later failures
 * resolve to Fail.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Backend.Http;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Authentication.OAuth;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Owner;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;
using LorleRix.Backend;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.ServerCertificates;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.CrossApp.Core.Session
{
	/// <summary>
	/// Manages the HTTP and Rest sessions of an IAppSession.
	/// </summary>
	internal class AppHttpSessionController : IAppHttpSessionController, IHttpSessionController, IRestSessionController
	{
		private static readonly ILogger Logger = LogManager.Get<AppHttpSessionController>();
		
		private readonly ISessionAuthenticatorFactory _sessionAuthenticatorFactory;
		private readonly IAppSessionParameterStorage _appSessionParameterStorage;
		private readonly IDeviceInfoProvider _deviceInfoProvider;
		private readonly IWindowManager _windowManager;
		private readonly IInternalAppSession _appSession;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IApplicationStates _applicationStates;
		private readonly IAppSpecificStrings _appSpecificStrings;
		private readonly IOAuthConfiguration _oAuthConfiguration;
		private readonly IOnlineBackend _onlineBackend;
		private readonly IHttpSessionFactory _httpSessionFactory;
		private readonly IRestSessionFactory _restSessionFactory;
		private readonly ICrossAppControlFactory _crossAppControlFactory;
		private readonly ICrossControlFactory _crossControlFactory;
		private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;
		private readonly string _sessionId;

		/// <summary>
		/// Coalesces authentication failures; it is kept apart from the certificate queue so each
		/// kind of failure is resolved on its own.
		/// </summary>
		private readonly AppSessionRequestFailureQueue _authenticationFailureQueue =
			new AppSessionRequestFailureQueue();

		private readonly AppSessionRequestFailureQueue _serverCertificateFailureQueue =
			new AppSessionRequestFailureQueue();

		private ISessionEndpoint _sessionEndpoint;
		/// <summary>
		/// Set only after a password logon from the downgrade dialog; nothing in this class sets it
		/// back to false. While it is set, authentications are not persisted and
		/// `ServerPasswordVerifier` returns the null verifier.
		/// </summary>
		private bool _temporaryAuthentication;
		private ISessionAuthentication _sessionAuthentication;
		
		public HttpEndpoint Endpoint { get; private set; }
		public ISessionServerPasswordVerifier ServerPasswordVerifier => GetServerPasswordVerifier(_sessionAuthentication);

		public AppHttpSessionController(ISessionAuthenticatorFactory sessionAuthenticatorFactory,
			IAppSessionParameterStorage appSessionParameterStorage, IDeviceInfoProvider deviceInfoProvider,
			IWindowManager windowManager, IOnlineBackend onlineBackend, IHttpSessionFactory httpSessionFactory,
			IRestSessionFactory restSessionFactory, ICrossAppControlFactory crossAppControlFactory,
			ICrossControlFactory crossControlFactory, ISessionSecurityConfigurator sessionSecurityConfigurator,
			AppSessionParameters sessionParameters, IInternalAppSession appSession, IServerFeatureSet serverFeatureSet,
			IApplicationStates applicationStates, IAppSpecificStrings appSpecificStrings, IOAuthConfiguration oAuthConfiguration)
		{
			_sessionAuthenticatorFactory = sessionAuthenticatorFactory;
			_appSessionParameterStorage = appSessionParameterStorage;
			_deviceInfoProvider = deviceInfoProvider;
			_windowManager = windowManager;
			_appSession = appSession;
			_serverFeatureSet = serverFeatureSet;
			_applicationStates = applicationStates;
			_appSpecificStrings = appSpecificStrings;
			_onlineBackend = onlineBackend;
			_httpSessionFactory = httpSessionFactory;
			_restSessionFactory = restSessionFactory;
			_crossAppControlFactory = crossAppControlFactory;
			_crossControlFactory = crossControlFactory;
			_sessionSecurityConfigurator = sessionSecurityConfigurator;
			_oAuthConfiguration = oAuthConfiguration;

			_sessionId = sessionParameters.Id;
			_sessionEndpoint = sessionParameters.Endpoint;
			_sessionAuthentication = sessionParameters.Authentication;
			
			// Runs last, because it reads `_sessionEndpoint` and `_sessionAuthentication`, which
			// are assigned just above.
			CreateEndpoint();
		}
		
		private void Logout()
		{
			// Marks both queues before logging out, so the next failure on either queue resolves
			// to Fail without any further dialogs.
			_authenticationFailureQueue.SessionInvalidated();
			_serverCertificateFailureQueue.SessionInvalidated();
				
			_appSession.Logout();
		}

		/// <summary>
		/// All three conditions must hold; for example, an OAuth session on a server without the
		/// auth-server feature gives false.
		/// </summary>
		private bool SupportsAuthServerRestApi => _oAuthConfiguration.Available &&
												   _serverFeatureSet.AuthServer.IsAvailable &&
												   _sessionAuthentication.Type == SessionAuthenticationType.OAuth;

		bool IRestSessionController.Supports(RestApi restApi)
		{
			switch (restApi)
			{
				// The default REST API is always reported as supported, whatever the
				// authentication type.
				case RestApi.Default:
					return true;

				case RestApi.AuthServer:
					return SupportsAuthServerRestApi;

				default:
					return false;
			}
		}

		string IRestSessionController.GetPath(RestApi restApi)
		{
			switch (restApi)
			{
				case RestApi.Default:
					return _sessionEndpoint.RestUri.AbsolutePath;

				case RestApi.AuthServer:
					// Returns null when the auth-server API is unsupported, matching `Supports`
					// returning false for it.
					return SupportsAuthServerRestApi ? _oAuthConfiguration.GetRestApiPath(_sessionEndpoint) : null;

				default:
					return null;
			}
		}

		public async Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri)
		{
			// Failures on excluded URIs fail at once and never enter the queue, so they show no
			// dialog.
			if (!ShouldHandleAuthorizationErrorsForUri(failedUri))
			{
				return HttpFailureResolution.Fail;
			}

			// A non-null value means this call waited on another caller's resolution, or the
			// session was already invalidated; only a null result makes this call the one that
			// resolves the failure.
			var failureResolution = await _authenticationFailureQueue.EnqueueRequestAsync();
			if (failureResolution != null)
			{
				return failureResolution.Value;
			}

			try
			{
				var authenticators =
					await _sessionAuthenticatorFactory.CreateAsync(_sessionEndpoint);
				// Only the first authenticator the factory offers decides the path taken; a null
				// or empty result is treated like an unsupported method.
				var authenticator = authenticators?.FirstOrDefault();

				if (authenticator == null)
				{
					failureResolution = await HandleMissingAuthenticationAsync();
				}
				else if (authenticator.AuthenticationType == _sessionAuthentication.Type)
				{
					failureResolution = await ReauthenticateAsync(authenticator);
				}
				else if (authenticator.AuthenticationType == SessionAuthenticationType.OAuth)
				{
					failureResolution = await RecreateOAuthAuthenticationAsync(authenticator);
				}
				else if (authenticator.AuthenticationType == SessionAuthenticationType.Basic)
				{
					failureResolution = await DowngradeToBasicAuthenticationAsync(authenticator);
				}
				else
				{
					failureResolution = await HandleMissingAuthenticationAsync();
				}

				// Every queued waiter receives this same resolution.
				_authenticationFailureQueue.ResolveRequest(failureResolution.Value);

				return failureResolution.Value;
			}
			catch (Exception ex)
			{
				Logger.Error("Failed handling an authentication failure.", ex);
				
				_authenticationFailureQueue.ResolveRequest(HttpFailureResolution.Fail);

				return HttpFailureResolution.Fail;
			}
			finally
			{
				// Clearing the pending request lets the next failure start a new resolution. The
				// early return after `EnqueueRequestAsync` never reaches this, so in that case the
				// completed request stays in place.
				_authenticationFailureQueue.FinishRequest();
			}
		}

		private bool ShouldHandleAuthorizationErrorsForUri(Uri failedUri)
		{
			// Handle auth errors for webresources, but not for the app rest API and not for the webservice API.
			return failedUri.AbsoluteUri.IndexOf("/apps/", StringComparison.OrdinalIgnoreCase) == -1 &&
			       failedUri.AbsoluteUri.IndexOf("/sync/", StringComparison.OrdinalIgnoreCase) == -1;
		}

		private async Task<HttpFailureResolution> HandleMissingAuthenticationAsync()
		{
			var dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle,
					Strings.AuthenticationMethodNoLongerSupportedMessageText)
				.WithNegativeAction(Strings.LogoutButtonLabel)
				.WithPositiveAction(Strings.DialogRetry)
				.Build();
			
			var dialogResult = await _windowManager.ShowDialogAsync(dialog);

			// Retry leaves the authentication unchanged; any other dialog result logs the user
			// out.
			if (dialogResult == DialogResult.Positive)
			{
				return HttpFailureResolution.Retry;
			}
			
			Logout();
			return HttpFailureResolution.Fail;
		}

		private async Task<HttpFailureResolution> ReauthenticateAsync(ISessionAuthenticator authenticator)
		{
			try
			{
				// Built from the current authentication and the session owner, so the
				// authenticator can renew the existing credentials.
				var reauthenticationData = _sessionAuthentication.CreateReauthenticationData(_appSession.Owner);
				var reauthenticationResult = await authenticator.ReauthenticateAsync(reauthenticationData);
				
				if (reauthenticationResult.Type == SessionReauthenticationResultType.Logout)
				{
					Logout();
					return HttpFailureResolution.Fail;
				}
			
				if (reauthenticationResult.Authentication == null)
				{
					// A result without an authentication means retry with the credentials already
					// in use.
					return HttpFailureResolution.Retry;
				}
				
				var checkUser = reauthenticationResult.Type == SessionReauthenticationResultType.ReauthenticateWithPotentialUserChange;
				if (checkUser)
				{
					// Only this result type triggers a server lookup of the user; other types
					// accept the new authentication without checking identity.
					if (!(await CheckUserAsync(reauthenticationResult.Authentication, _appSession.Owner.Guid)))
					{
						var result = await ShowUserChangedDialogAsync();
				
						if (result == DialogResult.Positive)
						{
							// Returns Retry without storing the new authentication, so the request
							// is retried with the old credentials.
							return HttpFailureResolution.Retry;
						}
				
						Logout();
						return HttpFailureResolution.Fail;
					}
				}

				await SetAuthenticationAsync(reauthenticationResult.Authentication);
				return HttpFailureResolution.Retry;
			}
			catch (Exception ex)
			{
				Logger.Error("Reauthentication failed.", ex);
				return HttpFailureResolution.Fail;
			}
		}

		private async Task<HttpFailureResolution> RecreateOAuthAuthenticationAsync(ISessionAuthenticator authenticator)
		{
			// Guards direct calls, since `OnAuthenticationFailureAsync` only reaches this method
			// for OAuth authenticators.
			if (authenticator.AuthenticationType != SessionAuthenticationType.OAuth)
			{
				return HttpFailureResolution.Fail;
			}

			try
			{
				var page = new OAuthAuthenticationPage(_crossAppControlFactory, _crossControlFactory,
						Strings.AuthenticationMethodChangedDialogTitle,
						Strings.AuthenticationMethodChangedMessageText,
						Strings.AuthenticationMethodChangedContinueButton)
					.WithAuthentication(cancellationToken =>
					{
						var data =
							new OAuthSessionAuthenticationData(_appSession.Owner.DatabaseName, _appSession.Owner.DisplayName);
						return authenticator.AuthenticateAsync(data, cancellationToken);
					});
					
				var (result, authentication) = await _windowManager.ShowModalPageAsync(page);

				if (result == OAuthAuthenticationPage.OAuthAuthenticationPageResult.Logout)
				{
					Logout();
					return HttpFailureResolution.Fail;
				}
				
				if (authentication == null)
				{
					// A null authentication (the page closed without logging in) fails the request
					// without logging out.
					return HttpFailureResolution.Fail;
				}
				
				return await CheckAndSetAuthenticationAsync(authentication) ? HttpFailureResolution.Retry : HttpFailureResolution.Fail;
			}
			catch (Exception ex)
			{
				Logger.Error("Recreating OAuth authentication failed.", ex);
				return HttpFailureResolution.Fail;
			}
		}

		private async Task<bool> CheckAndSetAuthenticationAsync(ISessionAuthentication authentication)
		{
			try
			{
				// Queries the server with the candidate credentials to find out which user they
				// belong to.
				var user = await GetUserAsync(authentication);

				if (!_appSession.Owner.Guid.Equals(user.GGUID))
				{
					var result = await ShowUserChangedDialogAsync();

					if (result == DialogResult.Positive)
					{
						// Returns true without adopting the new authentication, so the caller
						// retries with the old credentials.
						return true;
					}

					Logout();
					return false;
				}

				// Sessions that are not secured by the server password adopt the new
				// authentication directly. Otherwise the user must set up session security again,
				// checked against the new credentials' verifier.
				if (_appSession.Configurator.CurrentSecurityType != SessionSecurityType.ServerPassword)
				{
					await SetAuthenticationAsync(authentication);
					return true;
				}

				var serverPasswordVerifier = GetServerPasswordVerifier(authentication);
				var owner = new CurrentUserSessionOwner(user, _appSession.Owner.DatabaseName);
				var page = new SessionSecurityConfiguratorPage(_crossAppControlFactory, _crossControlFactory,
					_sessionSecurityConfigurator, owner, serverPasswordVerifier);

				var security = await _windowManager.ShowModalPageAsync(page);

				// A null security means the page was dismissed; the method still returns true, but
				// the authentication stays unchanged.
				if (security != null)
				{
					await _appSession.Configurator.StoreSecurityAsync(security);
					await SetAuthenticationAsync(authentication);
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.Error("Setting the new authentication failed.", ex);
				return false;
			}
		}
		
		private async Task<HttpFailureResolution> DowngradeToBasicAuthenticationAsync(ISessionAuthenticator authenticator)
		{
			// The null-conditional check also rejects a null authenticator, because null is never
			// equal to Basic.
			if (authenticator?.AuthenticationType != SessionAuthenticationType.Basic)
			{
				return HttpFailureResolution.Fail;
			}
			
			var dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.AuthenticationConfigurationChangedMessage)
				.WithNegativeAction(Strings.LogoutButtonLabel)
				.WithPositiveAction(Strings.DialogRetry)
				.WithNeutralAction(Strings.AuthenticationConfigurationChangedLogonAgainButtonLabel)
				.Build();
				
			var dialogResult = await _windowManager.ShowDialogAsync(dialog);
			
			switch (dialogResult)
			{
				case DialogResult.Positive:
					return HttpFailureResolution.Retry;
				
				case DialogResult.Negative:
					Logout();
					return HttpFailureResolution.Fail;
				
				case DialogResult.Neutral:
					// The neutral button leads to a password logon whose result becomes the
					// resolution.
					var resolution = await AuthenticateWithPasswordAsync(authenticator);
					return resolution;

				default:
					return HttpFailureResolution.Fail;
			}
		}

		private async Task<HttpFailureResolution> AuthenticateWithPasswordAsync(ISessionAuthenticator authenticator)
		{
			// Lets the password page check a password by trying a Basic logon; any exception
			// counts as wrong. The authentication it obtains is discarded, so a password that
			// passes is sent once more below to obtain the authentication that is kept.
			async Task<bool> Validator(string password)
			{
				try
				{
					var authenticationData = new BasicSessionAuthenticationData(_appSession.Owner.DatabaseName,
						_appSession.Owner.DisplayName, password);

					await authenticator.AuthenticateAsync(authenticationData);

					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}

			var serverLabel = Strings.ServerLabel;
			var tenantLabel = _appSpecificStrings.DatabaseTenantLabel;
			var usernameLabel = Strings.UsernameLabel;
				
			// Builds the page body as the message, a blank line, then "label: value" lines for the
			// REST host, the owner's database name and the owner's display name.
			var text = Strings.PasswordRequiredPageMessageText + "\n\n" +
			           serverLabel + ": " + _sessionEndpoint.RestUri.Host + "\n" +
			           tenantLabel + ": " + _appSession.Owner.DatabaseName + "\n" +
			           usernameLabel + ": " + _appSession.Owner.DisplayName;
				
			var page = new PasswordInputPage(_crossAppControlFactory, _crossControlFactory,
					Strings.PasswordRequiredPageTitle, text)
				.WithValidation(Validator);

			var (password, result) = await _windowManager.ShowModalPageAsync(page);
			
			// Only Logout logs the user out; any other result that is not Success fails this
			// request and keeps the session.
			if (result != PasswordInputPage.PasswordInputPageResult.Success)
			{
				if (result == PasswordInputPage.PasswordInputPageResult.Logout)
				{
					Logout();
				}
				
				return HttpFailureResolution.Fail;
			}
		
			try
			{
				var basicAuthenticationData =
					new BasicSessionAuthenticationData(_appSession.Owner.DatabaseName, _appSession.Owner.DisplayName,
						password);

				var basicAuthentication = await authenticator.AuthenticateAsync(basicAuthenticationData);
			
				// Set before `SetAuthenticationAsync`, so this password-based authentication is
				// not written to the parameter storage.
				_temporaryAuthentication = true;
				await SetAuthenticationAsync(basicAuthentication);

				return HttpFailureResolution.Retry;
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to authenticate with password", ex);
				return HttpFailureResolution.Fail;
			}
		}

		private ISessionServerPasswordVerifier GetServerPasswordVerifier(ISessionAuthentication sessionAuthentication)
		{
			if (_temporaryAuthentication)
			{
				return NullServerPasswordVerifier.Default;
			}

			// Authentications without a password verifier fall back to the null verifier, so
			// callers never receive null.
			return (sessionAuthentication as ISessionAuthenticationWithPassword)?.ServerPasswordVerifier
				?? NullServerPasswordVerifier.Default;
		}

		private async Task SetAuthenticationAsync(ISessionAuthentication authentication)
		{
			_sessionAuthentication = authentication;

			if (!_temporaryAuthentication)
			{
				// Persisting under `_sessionId` keeps the new authentication for later sessions;
				// temporary authentications stay in memory only.
				await _appSessionParameterStorage.StoreAuthenticationAsync(_sessionId, _sessionAuthentication);
			}

			// Rebuilds `Endpoint` so later requests carry the new `HttpAuthentication`.
			CreateEndpoint();
		}

		private async Task<bool> CheckUserAsync(ISessionAuthentication authentication, GUID sessionOwnerGuid)
		{
			var user = await GetUserAsync(authentication);
			return sessionOwnerGuid.Equals(user.GGUID);
		}

		private async Task<CurrentUserObject> GetUserAsync(ISessionAuthentication authentication)
		{
			// Builds a separate endpoint from the candidate authentication instead of using
			// `Endpoint`, so the identity check runs before the credentials are adopted. It passes
			// this controller into the REST session, so failures on that request come back through
			// the handlers in this class.
			var endpoint = new HttpEndpoint(_sessionEndpoint.RestUri.Host, _sessionEndpoint.RestUri.Port,
				_sessionEndpoint.RestUri.Scheme, authentication.HttpAuthentication,
				_sessionEndpoint.CustomServerTrust, null);

			var httpSession = _httpSessionFactory.Create(endpoint);
			var restSession = _restSessionFactory.Create(RestApi.Default, this, httpSession);

			return await _onlineBackend.InvokeOnSessionAsync(restSession,
				(backend => backend.GetUserSelf()));
		}
		
		private async Task<DialogResult> ShowUserChangedDialogAsync()
		{
			var dialog = DialogBuilder.CreateDialog(Strings.ErrorTitle, Strings.AuthenticationUserChangedMessageText)
				.WithPositiveAction(Strings.AuthenticationUserChangedReenterCredentialsButton)
				.WithNegativeAction(Strings.LogoutButtonLabel)
				.Build();
			
			return await _windowManager.ShowDialogAsync(dialog);
		}

		public async Task RevokeAuthenticationAsync()
		{
			try
			{
				// Uses the same reauthentication data that renewal uses as the revocation input;
				// errors are logged and never thrown to the caller.
				var revocationData = _sessionAuthentication.CreateReauthenticationData(_appSession.Owner);
				var authenticator =
					await _sessionAuthenticatorFactory.CreateAsync(_sessionEndpoint, _sessionAuthentication.Type);
				
				if (authenticator != null)
				{
					await authenticator.RevokeAsync(revocationData);
				}
			}
			catch (Exception ex)
			{
				Logger.Error("Failed to revoke authentication", ex);
			}
		}

		public async Task CheckAuthUpgradeAsync()
		{
			// Without the server's OAuth feature or a network connection, no upgrade is offered.
			if (!_serverFeatureSet.OAuth.IsAvailable || !_deviceInfoProvider.NetworkConnectionAvailable)
			{
				return;
			}

			try
			{
				// Only Basic sessions are offered the upgrade to OAuth.
				if (_sessionAuthentication.Type != SessionAuthenticationType.Basic)
				{
					return;
				}
				
				var authenticator =
					await _sessionAuthenticatorFactory.CreateAsync(_sessionEndpoint, SessionAuthenticationType.OAuth);

				if (authenticator != null)
				{
					await UpgradeToOAuthAuthenticationAsync(authenticator);
				}
			}
			catch (Exception ex) when(!(ex is AppSessionInitializationException))
			{
				Logger.Error("Failed to upgrade authentication", ex);
			}
		}

		private async Task UpgradeToOAuthAuthenticationAsync(ISessionAuthenticator authenticator)
		{
			try
			{
				var page = new OAuthUpgradePage(_crossAppControlFactory, _crossControlFactory, _applicationStates,
					cancellationToken =>
					{
						var data = new OAuthSessionAuthenticationData(_appSession.Owner.DatabaseName,
							_appSession.Owner.DisplayName);
						return authenticator.AuthenticateAsync(data, cancellationToken);
					});
					
				var (result, authentication) = await _windowManager.ShowModalPageAsync(page);

				switch (result)
				{
					case OAuthUpgradePage.OAuthUpgradePageResult.Skipped:
						break;

					case OAuthUpgradePage.OAuthUpgradePageResult.Logout:
						// Signals the logout to the caller of `CheckAuthUpgradeAsync` through this
						// exception, with `LogoutRequested` set, instead of calling `Logout`.
						throw new AppSessionInitializationException("Logout requested on upgrade to oAuth page")
						{
							LogoutRequested = true
						};

					case OAuthUpgradePage.OAuthUpgradePageResult.Upgraded:
						// Its boolean result is ignored; a user mismatch there may still show a
						// dialog or log out.
						await CheckAndSetAuthenticationAsync(authentication);
						break;
				}
			}
			catch (Exception ex) when(!(ex is AppSessionInitializationException))
			{
				Logger.Error("Upgrade to OAuth authentication failed.", ex);
			}
		}

		public async Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri,
			ServerCertificate serverCertificate)
		{
			// Same coalescing as for authentication failures, but on a separate queue.
			var failureResolution = await _serverCertificateFailureQueue.EnqueueRequestAsync();
			if (failureResolution != null)
			{
				return failureResolution.Value;
			}

			try
			{
				failureResolution = await HandleServerCertificateIssuesAsync(failedUri, serverCertificate);
				_serverCertificateFailureQueue.ResolveRequest(failureResolution.Value);

				return failureResolution.Value;
			}
			catch (Exception ex)
			{
				Logger.Error("Failed handling a server certificate verification failure.", ex);
				
				_serverCertificateFailureQueue.ResolveRequest(HttpFailureResolution.Fail);

				return HttpFailureResolution.Fail;
			}
			finally
			{
				_serverCertificateFailureQueue.FinishRequest();
			}
		}

		private async Task<HttpFailureResolution> HandleServerCertificateIssuesAsync(Uri failedUri,
			ServerCertificate serverCertificate)
		{
			var hasTrusted = await new HttpConnectionApprovalRequester(_windowManager, _deviceInfoProvider,
					Strings.LogoutButtonLabel)
				.RequestEndpointServerTrustApprovalAsync(serverCertificate, failedUri, Endpoint.CustomServerTrust);

			if (!hasTrusted)
			{
				Logout();
				return HttpFailureResolution.Fail;
			}

			// Keeps the original address and REST URI, and replaces only the trust with one built
			// from the rejected certificate.
			_sessionEndpoint = new SessionEndpoint(_sessionEndpoint.OriginalAddress, _sessionEndpoint.RestUri,
				ServerTrustConfiguration.FromServerCertificate(serverCertificate));
			
			_appSessionParameterStorage.StoreEndpoint(_sessionId, _sessionEndpoint);

			// Rebuilds `Endpoint` so the retried request uses the newly trusted certificate.
			CreateEndpoint();

			return HttpFailureResolution.Retry;
		}
		
		private void CreateEndpoint()
		{
			// The last argument is always null here and in `GetUserAsync`.
			Endpoint = new HttpEndpoint(_sessionEndpoint.RestUri.Host, _sessionEndpoint.RestUri.Port,
				_sessionEndpoint.RestUri.Scheme, _sessionAuthentication.HttpAuthentication,
				_sessionEndpoint.CustomServerTrust, null);
		}
		
		/// <summary>
		/// The first caller creates the pending request and resolves it; concurrent callers await
		/// it. Call order: `EnqueueRequestAsync`, then `ResolveRequest` and `FinishRequest` only
		/// when null was returned.
		/// </summary>
		private class AppSessionRequestFailureQueue
		{
			private readonly object _lockObject = new object();

			private TaskCompletionSource<HttpFailureResolution> _taskCompletionSource;
			private bool _sessionInvalidated;

			public async Task<HttpFailureResolution?> EnqueueRequestAsync()
			{
				TaskCompletionSource<HttpFailureResolution> taskCompletionSource = null;

				lock (_lockObject)
				{
					// Only the `_taskCompletionSource` check-and-set is done under the lock.
					if (_taskCompletionSource == null)
					{
						_taskCompletionSource = new TaskCompletionSource<HttpFailureResolution>();
					}
					else
					{
						taskCompletionSource = _taskCompletionSource;
					}
				}

				if (taskCompletionSource != null)
				{
					var result = await taskCompletionSource.Task;

					return result;
				}
				
				// After invalidation the new pending request is completed with Fail and is not
				// cleared, because the caller returns before reaching `FinishRequest`. Every later
				// caller therefore awaits the completed request and also gets Fail.
				if (_sessionInvalidated)
				{
					_taskCompletionSource.TrySetResult(HttpFailureResolution.Fail);
					return HttpFailureResolution.Fail;
				}
				
				return null;
			}
			
			public void ResolveRequest(HttpFailureResolution resolution)
			{
				// Uses `TrySetResult`, so a second resolution of the same request is ignored
				// rather than throwing.
				_taskCompletionSource.TrySetResult(resolution);
			}
			
			public void FinishRequest()
			{
				_taskCompletionSource = null;
			}
			
			public void SessionInvalidated()
			{
				_sessionInvalidated = true;
			}
		}
	}
}
