/*
 * Runs the application's top-level lifecycle. A loop shows progress, prepares the startup
 * services, then loads the stored session or creates one through login. It verifies and
 * initializes that session and hands it to the view model until the session ends. Ending with
 * Logout removes the stored session; a failed pass is logged and the loop starts again, and only
 * cancellation ends it. One-time startup work is guarded by a flag that is set after the first
 * complete pass, and a second flag keeps suspend and resume notifications from repeating.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Login;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Services.Activation;
using DorvaLin.CrossApp.Core.Services.AppConfig;
using DorvaLin.CrossApp.Core.Services.CrashReporting;
using DorvaLin.CrossApp.Core.Session;
using DorvaLin.CrossApp.Core.Session.Security.Verifier;
using DorvaLin.CrossApp.Core.Session.Storage;
using IAppSessionDomain = DorvaLin.CrossApp.Core.Session.IAppSession;
using ILanguageService = DorvaLin.CrossApp.Core.Services.ILanguageService;

namespace DorvaLin.CrossApp.Core
{
    public class CrossApplication
    {
        private readonly ILogger _logger = LogManager.Get<CrossApplication>();
        /// <summary>
        /// Both services are built by the container only on first access, through Activation or
        /// HandleAppConfigData, and never during startup.
        /// </summary>
        private readonly Lazy<IActivationService> _activationServiceLazy = new Lazy<IActivationService>(IOC.Construct<IActivationService, ActivationService>);
        private readonly Lazy<IAppConfigService> _appConfigServiceLazy = new Lazy<IAppConfigService>(IOC.Construct<IAppConfigService, AppConfigService>);

        private readonly ISessionStorageMaintainer _sessionStorageMaintainer;
        private readonly IProductConfiguration _productConfiguration;
        private readonly ILanguageService _languageService;
        private readonly ICrashHandler _crashHandler;
        private readonly IAppSessionRepository _appSessionRepository;
        private readonly IDialogManager _dialogManager;
        private readonly IStorageProvider _storageProvider;
        private readonly ISystemServices _systemServices;
        private readonly IEnvironmentReporter _environmentReporter;

        /// <summary>
        /// Only set at the end of InitializeServicesAsync, so if global maintenance or the crash
        /// handler throws, the next pass repeats the guarded steps, including environment
        /// reporting.
        /// </summary>
        private bool _startupServicesInitialized;
        private readonly IInternalAppViewModel _viewModel;

        /// <summary>
        /// Starts false, so a resume that arrives before any suspend is ignored.
        /// </summary>
        private bool _suspended;

        /// <summary>
        /// The view model is registered before the application is constructed because the
        /// constructor takes IInternalAppViewModel as a dependency.
        /// </summary>
        public static CrossApplication Construct(IServiceRegistry serviceRegistry)
        {
            //Do basic initialization
            serviceRegistry.Initialize();

            //Configure the view model
            IOC.RegisterSingleton((IInternalAppViewModel)IOC.Construct<AppViewModel>());
            IOC.RegisterMapping<IAppViewModel, IInternalAppViewModel>();

            //Build cross app
            return IOC.Construct<CrossApplication>();
        }

        /// <summary>
        /// Only stores dependencies; no work starts until Start or StartAsync is called.
        /// </summary>
        internal CrossApplication(IInternalAppViewModel appViewModel, ISessionStorageMaintainer sessionStorageMaintainer, IProductConfiguration productConfiguration, ILanguageService languageService, ICrashHandler crashHandler, IAppSessionRepository appSessionRepository, IDialogManager dialogManager, IStorageProvider storageProvider, ISystemServices systemServices, IEnvironmentReporter environmentReporter)
        {
            _viewModel = appViewModel;
            _sessionStorageMaintainer = sessionStorageMaintainer;
            _productConfiguration = productConfiguration;
            _languageService = languageService;
            _crashHandler = crashHandler;
            _appSessionRepository = appSessionRepository;
            _dialogManager = dialogManager;
            _storageProvider = storageProvider;
            _systemServices = systemServices;
            _environmentReporter = environmentReporter;
        }

        #region [Public] Methods

        /// <summary>
        /// Returns at once without awaiting the session loop, which keeps running in the
        /// background.
        /// </summary>
        public void Start(CancellationToken cancellationToken = default(CancellationToken))
        {
            StartAsync(cancellationToken).Forget();
        }

        internal async Task StartAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The only way out of this loop is the return on cancellation.
            while (true)
            {
                _viewModel.ShowProgress();

                IAppSessionDomain appSession = null;
                AppSessionFinishReason? finishReason = null;
                try
                {
                    try
                    {
                        //Wait for startup services to be ready, then get session and have user login if needed
                        appSession = await Task.Run(() => InitializeAndStartSessionAsync(), cancellationToken);
                        // Null means the session could not be used, for example after failed
                        // verification or initialization. The finally block skips finishing it,
                        // and the loop shows progress again.
                        if (appSession == null)
                            continue;

                        //Wait for session to be ready (this will block until invalidation)
                        finishReason = await _viewModel.ShowSessionAsync(appSession);
                        // LogoutAsync already finishes the session with Logout, so clearing
                        // appSession keeps the finally block from finishing it a second time.
                        if (finishReason == AppSessionFinishReason.Logout)
                        {
                            await LogoutAsync(appSession);
                            appSession = null;
                        }

                        //Stop if cancellation is requested
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        // The finally block still runs, so a session that was shown and ended for
                        // a reason other than Logout is finished before returning.
                        return;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is logged and the loop starts over.
                        _logger.Error("App start failed, starting over.", e);
                    }
                }
                finally
                {
                    // If ShowSessionAsync threw, finishReason is still null and the session is not
                    // finished here.
                    if (appSession != null && finishReason.HasValue)
                        await appSession.FinishAsync(finishReason.Value);
                }
            }
        }

        #endregion

        #region [Private] Methods
        private async Task<IAppSessionDomain> InitializeAndStartSessionAsync()
        {
            await InitializeServicesAsync();
            return await StartSessionAsync();
        }

        /// <summary>
        /// Language setup runs on every pass; the other steps run only until one pass completes.
        /// </summary>
        private async Task InitializeServicesAsync()
        {
            if (!_startupServicesInitialized)
            {
                //Start environment reporting
                _environmentReporter.Report();

                //Run the session storage maintainer to migrate data from interim sessions to the permanent storage
                await _sessionStorageMaintainer.MaintainGlobalAsync();
            }

            //Set according to system language
            _languageService.InitializeWithProductLanguages(_productConfiguration.SupportedLanguages);

            if (!_startupServicesInitialized)
            {
                //Start handling unhandled exceptions
                await _crashHandler.StartAsync();
            }

            _startupServicesInitialized = true;
        }

        /// <summary>
        /// Gets an existing app session or creates a new one if required, verifies and initializes it. Returns null if the session could not be used.
        /// </summary>
        private async Task<IAppSessionDomain> StartSessionAsync()
        {
            //Try to get existing session or create a new one
            var (appSession, newSessionCreated) = await GetSessionAsync();

            //Verify security if the session is not new
            if (!newSessionCreated)
            {
                // Only loaded sessions are verified; a session that login has just created skips
                // this check.
                var verificationResult = await appSession.VerifyAsync();
                if (verificationResult != SessionSecurityVerificationResult.Success)
                {
                    //Session is invalid -> Cannot be continued
                    _logger.Info($"App session security verification returned {verificationResult}.");

                    // Any result other than Success logs the user out and removes the stored
                    // session, then null makes the loop start over.
                    await LogoutAsync(appSession);
                    return null;
                }
            }

            try
            {
                await appSession.InitializeAsync();

                try
                {
                    // A maintenance failure is only logged; the initialized session is still
                    // returned and used.
                    await _sessionStorageMaintainer.MaintainSessionAsync();
                }
                catch (Exception e)
                {
                    _logger.Error("App session maintaining failed.", e);
                }

                return appSession;
            }
            catch (Exception e)
            {
                _logger.Error("App session initalization failed.", e);
                // The user decides how to go on through a dialog; whatever they choose, null is
                // returned and the main loop starts a new pass.
                await HandleSessionInitializationFailureAsync(appSession, e);
                return null;
            }
        }

        /// <summary>
        /// Any failure to load the session, not only NoAppSessionException, falls back to login.
        /// The flag in the result tells StartSessionAsync to skip verification.
        /// </summary>
        private async Task<(IAppSessionDomain Session, bool NewSessionCreated)> GetSessionAsync()
        {
            bool newSessionCreated;

            //Try to get existing session
            IAppSessionDomain appSession;
            try
            {
                appSession = await _appSessionRepository.LoadSessionAsync();
                newSessionCreated = false;
            }
            //Create new session if no existing one was found or loading failed
            catch (NoAppSessionException)
            {
                _logger.Info("No existing app session found, starting login process.");
                // LoginAsync returns only once a session has been created, so appSession is never
                // null after this.
                appSession = await LoginAsync();
                newSessionCreated = true;
            }
            catch (Exception e)
            {
                _logger.Error("Failed getting the existing app session, starting login process.", e);
                appSession = await LoginAsync();
                newSessionCreated = true;
            }

            return (appSession, newSessionCreated);
        }

        /// <summary>
        /// Starts from the general message with both retry and report allowed. An
        /// AppSessionInitializationException can replace the message, turn either option off, or
        /// ask for an immediate logout with no dialog.
        /// </summary>
        private async Task HandleSessionInitializationFailureAsync(IAppSessionDomain appSession, Exception exception)
        {
            string displayMessage = Strings.ErrorMessageLoginAppInitializationFailed;
            bool allowRetry = true, allowReport = true;

            if (exception is AppSessionInitializationException initException)
            {
                if (initException.LogoutRequested)
                {
                    await LogoutAsync(appSession);
                    return;
                }

                // An empty or null display message keeps the general message.
                if (!string.IsNullOrEmpty(initException.DisplayMessage))
                    displayMessage = initException.DisplayMessage;

                allowRetry = initException.AllowRetry;
                allowReport = initException.AllowReport;
            }

            // Logout is always offered. With AllowRetry false and AllowReport true, the dialog
            // shows only Logout and Send logs.
            var dialogBuilder = DialogBuilder.CreateDialog(Strings.DialogHintTitle, displayMessage)
                                             .WithNegativeAction(Strings.LogoutButtonLabel);
            if (allowRetry)
                dialogBuilder = dialogBuilder.WithPositiveAction(Strings.DialogRetry);
            if (allowReport)
                dialogBuilder = dialogBuilder.WithNeutralAction(Strings.LogsSendButton);

            var result = await _dialogManager.ShowDialogAsync(dialogBuilder.Build());

            // Temporary sessions are logged out without asking. For other sessions the owner must
            // confirm, and if they decline, the code falls through to a restart.
            if (result == DialogResult.Negative)
            {
                if (appSession.Temporary || await AppSessionUtils.AskForLogoutConfirmationAsync(_dialogManager, appSession.Owner))
                {
                    await LogoutAsync(appSession);
                    return;
                }
            }
            else if (result == DialogResult.Neutral)
            {
                await SendLogsAsync();
            }

            // Reached after Retry, after sending logs, or after a declined logout. All of these
            // finish the session with Restart, so the next pass loads it again.
            await appSession.FinishAsync(AppSessionFinishReason.Restart);
        }

        /// <summary>
        /// Export errors are logged and swallowed, so the restart that follows still happens.
        /// </summary>
        private async Task SendLogsAsync()
        {
            try
            {
                await LogManager.ExportLogsAsync(_storageProvider);
            }
            catch (Exception e)
            {
                _logger.Error("Failed to send logs.", e);
            }
        }

        /// <summary>
        /// Errors while finishing the session are ignored so that RemoveSessionAsync still runs;
        /// errors from removing it reach the caller.
        /// </summary>
        private async Task LogoutAsync(IAppSessionDomain appSession)
        {
            try
            {
                await appSession.FinishAsync(AppSessionFinishReason.Logout);
            }
            catch (Exception e)
            {
                _logger.Error("Ignored exception during logout.", e);
            }

            await _appSessionRepository.RemoveSessionAsync();
        }

        /// <summary>
        /// Shows the login page until a session is created. A failure from the page or from
        /// creating the session is logged and the page is shown again; there is no way out other
        /// than success.
        /// </summary>
        private async Task<IAppSessionDomain> LoginAsync()
        {
            IAppSessionDomain appSession = null;
            do
            {
                try
                {
                    var loginResult = await _viewModel.ShowLoginPageAsync();
                    appSession = await _appSessionRepository.CreateSessionAsync(loginResult.Endpoint, loginResult.Authentication, loginResult.Security, loginResult.Temporary);
                }
                catch (Exception e)
                {
                    _logger.Error("Failed to create new app session.", e);
                }
            }
            while (appSession == null);

            return appSession;
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Does nothing unless a suspend came first. The flag is cleared in finally, so an
        /// exception from the view model still leaves the app marked as resumed.
        /// </summary>
        public void NotifyResumed()
        {
            if (!_suspended)
                return;

            try
            {
                _viewModel?.OnAppResumed();
            }
            catch (Exception e)
            {
                _logger.Error("Error invoking application resume action.", e);
            }
            finally
            {
                _suspended = false;
            }
        }

        /// <summary>
        /// Repeated suspend notifications are ignored. The flag is set in finally, so a failing
        /// handler still leaves the app marked as suspended.
        /// </summary>
        public void NotifySuspending()
        {
            if (_suspended)
                return;

            try
            {
                _viewModel?.OnAppSuspending();
            }
            catch (Exception e)
            {
                _logger.Error("Error invoking application suspend action.", e);
            }
            finally
            {
                _suspended = true;
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// The first read constructs the activation service.
        /// </summary>
        public IActivationService Activation => _activationServiceLazy.Value;

        public IAppViewModel ViewModel => _viewModel;

        /// <summary>
        /// The first call constructs the config service; every call passes the data straight to it.
        /// </summary>
        public void HandleAppConfigData(AppConfigData appConfigData)
        {
            _appConfigServiceLazy.Value.HandleData(appConfigData);
        }

        #endregion
    }
}
