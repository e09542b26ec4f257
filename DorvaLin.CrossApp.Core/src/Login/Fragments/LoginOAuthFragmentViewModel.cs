/*
 * Drives the OAuth login step. On initialization it queues authentication on the dispatcher and
 * returns at once, so the view is not held up. Authentication builds OAuth data from whatever
 * tenant and username the login data holds, then runs the base class login under progress. On
 * failure it shows an error dialog unless the step was cancelled, then logs and navigates back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Authentication.OAuth;
using DorvaLin.CrossApp.Core.Session.Endpoint;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    public class LoginOAuthFragmentViewModel : LoginFragmentViewModel
    {
        private static readonly ILogger Logger = LogManager.Get<LoginOAuthFragmentViewModel>();

        private readonly ISessionEndpoint _sessionEndpoint;
        private readonly ISessionAuthenticator _sessionAuthenticator;
        private readonly IDialogManager _dialogManager;
        private readonly ICrossDispatcher _crossDispatcher;

        private readonly LoginData _loginData;

        public string MessageTitle => Strings.LoginFragmentOAuthMessageTitle;
        /// <summary>
        /// The resource text holds literal backslash-n pairs, and replacing them yields real line
        /// breaks, so "A\\nB" becomes two lines.
        /// </summary>
        public string MessageText => Strings.LoginFragmentOAuthMessageText.Replace("\\n", "\n");

        public LoginOAuthFragmentViewModel(
            ILoginFragmentController loginFragmentController,
            ISessionEndpoint sessionEndpoint,
            ISessionAuthenticator sessionAuthenticator,
            IDialogManager dialogManager,
            ICrossDispatcher crossDispatcher,
            LoginData loginData
        ) : base(loginFragmentController)
        {
            _sessionEndpoint = sessionEndpoint;
            _sessionAuthenticator = sessionAuthenticator;
            _dialogManager = dialogManager;
            _crossDispatcher = crossDispatcher;
            _loginData = loginData;
        }

        public override Task InitializeAsync(CancellationToken cancellationToken = default)
        {
            // This is fire-and-forget: the returned task completes before authentication does, so
            // callers awaiting initialization do not wait for the login result.
            _crossDispatcher.ExecuteAndForget(AuthenticateAsync);

            return Task.CompletedTask;
        }

        internal async Task AuthenticateAsync()
        {
            await ExecuteWithProgressAsync(async cancellationToken =>
            {
                try
                {
                    // A missing tenant or username falls back to an empty string rather than null,
                    // so the authentication data is built with both values present.
                    var authenticationData = new OAuthSessionAuthenticationData(
                        _loginData.ContainsTenant ? _loginData.Tenant : string.Empty,
                        _loginData.ContainsUsername ? _loginData.Username : string.Empty);

                    await LoginAsync(_sessionEndpoint, _sessionAuthenticator, authenticationData, cancellationToken);
                }
                catch (Exception exception)
                {
                    // Cancellation skips the error dialog but still falls through to the logging
                    // and back navigation below.
                    if (!(exception is OperationCanceledException))
                    {
                        await _dialogManager.ShowDialogAsync(Strings.AuthenticationFailedMessageTitle,
                            Strings.AuthenticationFailedMessageText);
                    }

                    Logger.Error("Authentication failed", exception);
                    Back();
                }
            }, LoginErrorResolution.NavigateBack);
        }
    }
}
