/*
 * Chooses and shows the modal page that checks a session lock, based on ISessionSecurity.Type, and
 * returns the result that page produces. Pin, server password and biometrics each map to their own
 * verifier page. None succeeds at once, and a null page yields Logout. The injected services are
 * held only to be passed to the pages. The window manager both shows the page and is handed to the
 * pages as the dialog manager, while the session owner and security come from each call. No state
 * is kept between calls apart from the injected services.
 */
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;

namespace DorvaLin.CrossApp.Core.Session.Security.Verifier
{
    internal class SessionSecurityVerifier : ISessionSecurityVerifier
    {
        private readonly IWindowManager _windowManager;
        private readonly IBiometricsService _biometricsService;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IApplicationStates _applicationStates;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly ITimerFactory _timerFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        public SessionSecurityVerifier(IWindowManager windowManager,
                                       IBiometricsService biometricsService,
                                       ICrossAppControlFactory crossAppControlFactory,
                                       ICrossControlFactory crossControlFactory,
                                       IApplicationStates applicationStates,
                                       IDateTimeInfoProvider dateTimeInfoProvider,
                                       ITimerFactory timerFactory,
                                       IMainThreadDispatcher mainThreadDispatcher)
        {
            _windowManager = windowManager;
            _biometricsService = biometricsService;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _applicationStates = applicationStates;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _timerFactory = timerFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Returns Success without showing any UI when the lock type is None, and Logout when no
        /// verifier page can be built for the type.
        /// </summary>
        public async Task<SessionSecurityVerificationResult> VerifyAsync(ISessionOwner sessionOwner,
                                                                         ISessionSecurity sessionSecurity,
                                                                         ISessionServerPasswordVerifier serverPasswordVerifier)
        {
            // The None type is checked before any page is built, so no UI is ever created for an
            // unlocked session.
            if (sessionSecurity.Type == SessionSecurityType.None)
            {
                return SessionSecurityVerificationResult.Success;
            }

            var verifierPage = CreateVerifierPage(sessionOwner, sessionSecurity, serverPasswordVerifier);
            // A null page means this lock type cannot be checked here (an unsupported server
            // password or an unknown type). The session is then blocked instead of being
            // treated as unlocked.
            if (verifierPage == null)
            {
                return SessionSecurityVerificationResult.Logout;
            }

            // The modal result is whatever value the chosen page passes to RequestCloseWithResult:
            // Success or Logout on the server password page.
            return await _windowManager.ShowModalPageAsync(verifierPage);
        }

        private ICrossPage<SessionSecurityVerificationResult> CreateVerifierPage(ISessionOwner sessionOwner,
                                                                                 ISessionSecurity sessionSecurity,
                                                                                 ISessionServerPasswordVerifier serverPasswordVerifier)
        {
            switch (sessionSecurity.Type)
            {
                case SessionSecurityType.Pin:
                    // The security object is cast with as. If it is not a PinSessionSecurity, the
                    // page receives null rather than throwing here.
                    return new SessionSecurityPinVerifierPage(_crossAppControlFactory,
                                                              _crossControlFactory,
                                                              _applicationStates,
                                                              _dateTimeInfoProvider,
                                                              _timerFactory,
                                                              _mainThreadDispatcher,
                                                              _windowManager,
                                                              sessionOwner,
                                                              sessionSecurity as PinSessionSecurity);

                case SessionSecurityType.ServerPassword:
                    // Without a verifier, or one reporting no support, no password page is built.
                    // The caller then returns Logout.
                    if (serverPasswordVerifier == null || !serverPasswordVerifier.Supported)
                    {
                        return null;
                    }

                    // The window manager is passed as the page's IDialogManager. There it is used
                    // for the logout confirmation after repeated wrong passwords.
                    return new SessionSecurityServerPasswordVerifierPage(_crossAppControlFactory,
                                                                         _crossControlFactory,
                                                                         serverPasswordVerifier,
                                                                         _windowManager,
                                                                         sessionOwner);

                case SessionSecurityType.Biometrics:
                    // The biometrics page receives the shared biometrics service and the window
                    // manager, the same way the other pages receive their dependencies.
                    return new SessionSecurityBiometricsVerifierPage(_crossAppControlFactory,
                                                                     _crossControlFactory,
                                                                     _biometricsService,
                                                                     _windowManager,
                                                                     sessionOwner);

                // This branch also covers None, but VerifyAsync returns Success for None before
                // this method is reached.
                default:
                    return null;
            }
        }
    }
}
