/*
 * Drives the login fragments. It exposes the current fragment, navigates forward to a given
 * fragment or back, and runs login from a preset, from LoginData, or from an endpoint,
 * authenticator and authentication data. Finish takes the resolved endpoint, authentication and
 * security.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Login.Presets;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;

namespace DorvaLin.CrossApp.Core.Login.Fragments
{
    public interface ILoginFragmentController
    {
        LoginFragmentViewModel CurrentFragment { get; }

        Task NavigateAsync(LoginFragmentViewModel nextFragment, CancellationToken cancellationToken = default);

        Task LoginAsync(LoginPreset loginPreset, CancellationToken cancellationToken = default);

        Task LoginAsync(LoginData loginData, CancellationToken cancellationToken = default);

        Task LoginAsync(ISessionEndpoint endpoint, ISessionAuthenticator authenticator, ISessionAuthenticationData authenticationData, CancellationToken cancellationToken = default);

        void Back();

        /// <summary>
        /// errorResolution defaults to LoginErrorResolution.NoAction, and the action is handed a
        /// CancellationToken.
        /// </summary>
        Task ExecuteWithProgressAsync(Func<CancellationToken, Task> action, LoginErrorResolution errorResolution = LoginErrorResolution.NoAction);

        void Finish(ISessionEndpoint endpoint, ISessionAuthentication authentication, ISessionSecurity security);
    }
}
