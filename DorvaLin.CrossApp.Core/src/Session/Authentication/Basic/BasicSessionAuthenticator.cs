/*
 * Verifies HTTP basic credentials by running a login check against the session's REST endpoint,
 * and prompts for a new password in a modal page when a session needs reauthentication. Both
 * public entry points accept only the basic data types and throw SessionAuthenticationException
 * for anything else. The prompt gets CheckPasswordAsync as its validator, and the accepted
 * password goes through the same private AuthenticateAsync as a first login. Each check builds a
 * fresh HTTP and REST session from the stored endpoint. Cancellation is passed on unwrapped, and
 * other failures are logged and wrapped.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.Backend.Http;
using LorleRix.Backend.Http.Authentication;
using LorleRix.Backend.Rest;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.CrossApp.Core.Session.Authentication.Basic
{
	internal class BasicSessionAuthenticator : ISessionAuthenticator
	{
		public SessionAuthenticationType AuthenticationType => SessionAuthenticationType.Basic;

		public BasicSessionAuthenticator(
			IOnlineBackend onlineBackend,
			IRestSessionFactory restSessionFactory,
			IHttpSessionFactory httpSessionFactory,
			ISessionEndpoint sessionEndpoint,
			ICrossAppControlFactory crossAppControlFactory,
			ICrossControlFactory crossControlFactory,
			IWindowManager windowManager,
			IAppSpecificStrings appSpecificStrings)
		{
			_onlineBackend = onlineBackend;
			_restSessionFactory = restSessionFactory;
			_httpSessionFactory = httpSessionFactory;
			_sessionEndpoint = sessionEndpoint;
			_crossAppControlFactory = crossAppControlFactory;
			_crossControlFactory = crossControlFactory;
			_windowManager = windowManager;
			_appSpecificStrings = appSpecificStrings;
		}

		public async Task<ISessionAuthentication> AuthenticateAsync(ISessionAuthenticationData authenticationData, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!(authenticationData is BasicSessionAuthenticationData basicAuthenticationData))
			{
				// This throw comes before the try, so a wrong data type is neither logged nor
				// wrapped.
				throw new SessionAuthenticationException();
			}
			try
			{
				return await AuthenticateAsync(basicAuthenticationData, cancellationToken);
			}
			catch (Exception e)
			{
				if (e is OperationCanceledException)
				{
					throw;
				}
				// Cancellation that arrives wrapped in another exception is unwrapped, so it does
				// not turn into an authentication failure.
				if (e.InnerException is OperationCanceledException)
				{
					throw e.InnerException;
				}
				Logger.Error("Basic authentication failed.", e);
				throw new SessionAuthenticationException(e);
			}
		}

		public async Task<SessionReauthenticationResult> ReauthenticateAsync(ISessionReauthenticationData reauthenticationData, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!(reauthenticationData is BasicSessionReauthenticationData basicReauthenticationData))
			{
				throw new SessionAuthenticationException();
			}
			try
			{
				// For remote invalidation with host h, tenant T and user U, the text is the
				// password-changed message, a blank line, then the server, tenant and username
				// lines; an empty tenant or user leaves its line out.
				var message = basicReauthenticationData.InvalidatedRemotely
					? Strings.PasswordChangedPageMessageText
					: Strings.AuthenticationFailedMessageText;
				message += $"\n\n{Strings.ServerLabel}: {_sessionEndpoint.RestUri.Host}";
				if (!string.IsNullOrEmpty(basicReauthenticationData.Tenant))
				{
					message += $"\n{_appSpecificStrings.DatabaseTenantLabel}: {basicReauthenticationData.Tenant}";
				}
				if (!string.IsNullOrEmpty(basicReauthenticationData.Username))
				{
					message += $"\n{Strings.UsernameLabel}: {basicReauthenticationData.Username}";
				}
				// Each password entered on the page is checked against the server by
				// CheckPasswordAsync with the same cancellation token.
				var page = new PasswordInputPage(
						_crossAppControlFactory,
						_crossControlFactory,
						Strings.PasswordChangedPageTitle,
						message)
					.WithValidation(password => CheckPasswordAsync(basicReauthenticationData, password, cancellationToken));
				var (newPassword, result) = await _windowManager.ShowModalPageAsync(page);
				// This check comes before the logout check, so a null password throws even when
				// logout was chosen; the catch below rethrows that exception unchanged.
				if (newPassword == null)
				{
					throw new SessionAuthenticationException();
				}
				if (result == PasswordInputPage.PasswordInputPageResult.Logout)
				{
					return SessionReauthenticationResult.CreateLogout();
				}
				// Only HttpUsername and the new password are used here; Tenant and Username serve
				// only the message text.
				var authenticationData = new BasicSessionAuthenticationData(
					basicReauthenticationData.HttpUsername,
					newPassword);
				// The argument has the concrete data type, so the private overload runs and the
				// login is checked once more.
				return SessionReauthenticationResult.Create(await AuthenticateAsync(authenticationData, cancellationToken));
			}
			catch (Exception e)
			{
				if (e is SessionAuthenticationException || e is OperationCanceledException)
				{
					throw;
				}
				if (e.InnerException is OperationCanceledException)
				{
					throw e.InnerException;
				}
				Logger.Error("Basic reauthentication failed.", e);
				throw new SessionAuthenticationException(e);
			}
		}

		/// <summary>
		/// Basic credentials have nothing to revoke here, so the task completes at once without
		/// using the data.
		/// </summary>
		public Task RevokeAsync(ISessionReauthenticationData reauthenticationData, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.CompletedTask;
		}


		private async Task<ISessionAuthentication> AuthenticateAsync(BasicSessionAuthenticationData authenticationData, CancellationToken cancellationToken)
		{
			// The authentication is returned only after the server has accepted its
			// HttpAuthentication; a failure propagates to the public caller's handler.
			var result = new BasicSessionAuthentication(authenticationData);
			await CheckLoginAsync(result.HttpAuthentication, cancellationToken);
			return result;
		}

		private async Task<bool> CheckPasswordAsync(BasicSessionReauthenticationData basicReauthenticationData, string password, CancellationToken cancellationToken)
		{
			try
			{
				// Any exception, including cancellation, becomes false, so the page sees a
				// rejected password rather than an error.
				await CheckLoginAsync(
					new BasicAuthentication(basicReauthenticationData.HttpUsername, password), 
					cancellationToken);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private async Task CheckLoginAsync(IHttpAuthentication httpAuthentication, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Host, port and scheme come from RestUri, together with the given credentials, the
			// endpoint's custom server trust and no proxy.
			var httpEndpoint = new HttpEndpoint(
				_sessionEndpoint.RestUri.Host,
				_sessionEndpoint.RestUri.Port,
				_sessionEndpoint.RestUri.Scheme,
				httpAuthentication,
				_sessionEndpoint.CustomServerTrust,
				(IWebProxy)null);
			var httpSession = _httpSessionFactory.Create(httpEndpoint);
			var restSession = _restSessionFactory.Create(RestApi.Online, _sessionEndpoint.RestUri.AbsolutePath, httpSession);
			async Task CheckAsync(IOnlineBackend backend)
			{
				await backend.CheckLogin(cancellationToken);
			}
			// The backend's login check runs on this temporary session; the local function carries
			// the cancellation token into it.
			await _onlineBackend.InvokeOnSessionAsync(restSession, CheckAsync);
		}

		private readonly IOnlineBackend _onlineBackend;

		private readonly IRestSessionFactory _restSessionFactory;

		private readonly IHttpSessionFactory _httpSessionFactory;

		private readonly ISessionEndpoint _sessionEndpoint;

		private readonly ICrossAppControlFactory _crossAppControlFactory;

		private readonly ICrossControlFactory _crossControlFactory;

		private readonly IWindowManager _windowManager;

		private readonly IAppSpecificStrings _appSpecificStrings;

		private static readonly ILogger Logger = LogManager.Get<BasicSessionAuthenticator>();

	}
}
