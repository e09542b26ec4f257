/*
 * Runs the login screen. It holds the bound input fields and the form state, fills them from
 * preset values, last-login values or defaults, and logs in against the backend. A request enters
 * through OnLogin, which lets only one attempt run at a time. HandleLogin then validates the
 * server address, and ContinueLogin gets credentials from a fingerprint prompt, from saved
 * fingerprint data or from the fields. ContinueLogin also applies server redirection, checks
 * certificates and calls the backend. After the backend accepts, the server version is checked,
 * the language chosen, local storage maintained and the application initialized; failures become
 * error messages or dialogs. Certificate and retry dialogs call OnLogin again with other flags,
 * and _fingerprintLoginData, the session's login data and a slow-login timer carry state across
 * these passes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using VelreRa.Http;
using VelreRa.Logging;
using VelreRa.Rest;
using VelreRa.Util;
using ITimer = VelreRa.Util.ITimer;
using ModernHttpClient;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Initialization;
using DorvaLin.Core.DSL.ViewModel.Login.Information;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.CrashReporting;
using DorvaLin.Core.DSL.ViewModel.Service.Fingerprint;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Lifecycle;
using DorvaLin.Core.Storage.Database.Migration;
using DorvaLin.Core.Storage.LocalFileStorage;
using DorvaLin.Core.Storage.SettingStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public class LoginViewModel : BaseViewModel
    {
        private static readonly ILogger Logger = LogManager.Get<LoginViewModel>();
        private readonly IBackend _backend;
        private readonly IWebServiceProvider _webServiceProvider;
        private readonly ITimerFactory _timerFactory;
        private readonly ISession _session;
        private readonly IApplicationLifecycleService _applicationLifecycleService;
        private readonly IProductInformationProvider _productInformationProvider;
        private readonly IDialogManager _dialogManager;
        private readonly ISystemServices _systemServices;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly ILocalFileStorageMaintainer _localFileStorageMaintainer;
        private readonly ICertificateManager _certificateManager;
        private readonly IApplicationStates _applicationStates;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;
        private readonly IFingerprintService _fingerprintService;
        private readonly ICrashHandler _crashHandler;
        private readonly ILastLoginInformation _lastLoginInformation;
        private readonly ISettings _settings;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IPlatformProvider _platformProvider;
        private readonly ILoginPictureProvider _loginPictureProvider;
        private readonly ILanguageService _languageService;
        private readonly IServerRedirectHandler _serverRedirectHandler;
        private readonly ILoginInformationRepository _loginInformationRepository;
        private readonly ITaskExecutor _taskExecutor;
        /// <summary>
        /// Storage maintenance started on the thread pool by the constructor. MaintainLocalStorage
        /// awaits it only after the backend has accepted the login, so any failure in it is logged
        /// there and does not fail the login.
        /// </summary>
        private readonly Task _maintenanceTask;
        /// <summary>
        /// Held for a whole login attempt. OnLogin takes it with a zero timeout, so a login request
        /// that arrives while another runs is dropped, not queued.
        /// </summary>
        private readonly SemaphoreSlim _loginSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Created just before each backend check and set back to null in the retry loop's finally,
        /// so CancelLogin can only cancel a request that is in flight.
        /// </summary>
        private CancellationTokenSource _loginCancellationTokenSource;
        /// <summary>
        /// Time a running login may take before the form switches to SlowLogin, in milliseconds:
        /// 15000. It is internal, so it can be changed from inside the assembly.
        /// </summary>
        internal int LoginTimeoutIntervalMilliseconds = 15000;
        private ITimer _loginTimeoutTimer;
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Stored by CheckServerVersion before the support checks run, so the version dialogs can
        /// show the version that was rejected.
        /// </summary>
        private Version _serverVersion;
        private bool _useFingerprintLogin;
        /// <summary>
        /// Credentials from a successful fingerprint prompt. They are kept across passes so a retry
        /// started from a certificate dialog reuses them. Success, error, cancellation and version
        /// failures clear them.
        /// </summary>
        private LoginData _fingerprintLoginData;
        private bool _lockRotation;
        private LoginFormStates _loginFormState;
        private ICrossImage _logoImage;
        private ICrossImage _heroImage;
        private HeroStretchMode _heroStretchMode;
        private bool _hasHeroImage;
        private bool _ssl;
        private bool _isLoggedIn;
        private ILoginInformation _presetLoginInformation;
        private bool _useCompleteLoginForm;

        public LoginViewModel(IBackend backend, IWebServiceProvider webServiceProvider, ITimerFactory timerFactory, ISession session, IApplicationLifecycleService applicationLifecycleService, IProductInformationProvider productInformationProvider, IDialogManager dialogManager, ISystemServices systemServices, IAppSpecificStrings appSpecificStrings, ILocalFileStorageMaintainer localFileStorageMaintainer, ICertificateManager certificateManager, IApplicationStates applicationStates, IDeviceInfoProvider deviceInfoProvider, IFeatureSet featureSet, IFingerprintService fingerprintService, ILastLoginInformation lastLoginInformation, ISettings settings, ICrashHandler crashHandler, IAppInfoProvider appInfoProvider, IPlatformProvider platformProvider, ILoginPictureProvider loginPictureProvider, ILanguageService languageService, IServerRedirectHandler serverRedirectHandler, ILoginInformationRepository loginInformationRepository, ITaskExecutor taskExecutor)
        {
            _crashHandler = crashHandler;
            _webServiceProvider = webServiceProvider;
            _timerFactory = timerFactory;
            _session = session;
            _applicationLifecycleService = applicationLifecycleService;
            _productInformationProvider = productInformationProvider;
            _dialogManager = dialogManager;
            _systemServices = systemServices;
            _appSpecificStrings = appSpecificStrings;
            _localFileStorageMaintainer = localFileStorageMaintainer;
            _certificateManager = certificateManager;
            _applicationStates = applicationStates;
            _deviceInfoProvider = deviceInfoProvider;
            _featureSet = featureSet;
            _fingerprintService = fingerprintService;
            _lastLoginInformation = lastLoginInformation;
            _settings = settings;
            _backend = backend;
            _appInfoProvider = appInfoProvider;
            _platformProvider = platformProvider;
            _loginPictureProvider = loginPictureProvider;
            _languageService = languageService;
            _serverRedirectHandler = serverRedirectHandler;
            _loginInformationRepository = loginInformationRepository;
            _taskExecutor = taskExecutor;

            // Order matters here. The startup language is set before the fields read their labels
            // from Strings. The fields must exist before SetLoginInformation writes to them,
            // because the Ssl setter reads PortViewModel.
            InitializeStartupLanguage();
            CreateInputControls();
            SetLoginInformation();
            LogEnvironmentInformation();
            VersionNumber = _appInfoProvider.Version;
            ChangeToDefaultState();
            // Maintenance starts at once and runs alongside the user's input; it is only awaited
            // after a login succeeds.
            _maintenanceTask = StartMaintenanceTask();
            // Images load without being awaited, so LogoImage and HeroImage stay unset until the
            // provider returns them.
            SetLoginImagesInTheBackground();
        }

        /// <summary>
        /// Each read of these command properties builds a new command instance.
        /// </summary>
        public virtual ICommand LoginCommand => new SimpleCommand(async () => await OnLogin());
        public ICommand ToggleFormsCommand => new SimpleCommand(ToggleFormState);
        public ICommand ErrorMessageDismissCommand => new SimpleCommand(ChangeToDefaultState);
        public ICommand CancelLoginCommand => new SimpleCommand(CancelLogin);
        public ICommand OnViewBindingDoneCommand => new SimpleCommand(OnViewBindingDone);

        public bool LockRotation
        {
            get { return _lockRotation; }
            set
            {
                _lockRotation = value;
                OnPropertyChanged(nameof(LockRotation));
            }
        }

        public LoginFormStates LoginFormState
        {
            get { return _loginFormState; }
            set
            {
                _loginFormState = value;
                // Loading and SlowLogin lock rotation while a request runs; every other state
                // releases the lock.
                switch (value)
                {
                    case LoginFormStates.Loading:
                    case LoginFormStates.SlowLogin:
                        LockRotation = true;
                        break;
                    default:
                        LockRotation = false;
                        break;
                }
                OnPropertyChanged(nameof(LoginFormState));
            }
        }

        public LoginInputViewModel<string> UsernameViewModel { get; private set; }
        public LoginInputViewModel<string> PasswordViewModel { get; private set; }
        public LoginInputViewModel<string> ServerViewModel { get; private set; }
        public LoginInputViewModel<string> TenantViewModel { get; private set; }
        public LoginInputViewModel<int?> PortViewModel { get; private set; }

        public ICrossImage LogoImage
        {
            get { return _logoImage; }
            private set
            {
                _logoImage = value;
                OnPropertyChanged(nameof(LogoImage));
            }
        }

        public ICrossImage HeroImage
        {
            get { return _heroImage; }
            private set
            {
                _heroImage = value;
                OnPropertyChanged(nameof(HeroImage));
            }
        }

        public HeroStretchMode HeroStretchMode
        {
            get { return _heroStretchMode; }
            private set
            {
                _heroStretchMode = value;
                OnPropertyChanged(nameof(HeroStretchMode));
            }
        }

        public bool HasHeroImage
        {
            get { return _hasHeroImage; }
            private set
            {
                _hasHeroImage = value;
                OnPropertyChanged(nameof(HasHeroImage));
            }
        }

        public bool Ssl
        {
            get { return _ssl; }
            set
            {
                // The port follows an SSL switch only while it still equals the default port of
                // the old Ssl value. Example: with Ssl false and the port at the HTTP default,
                // setting Ssl true replaces the port with the HTTPS default. A custom port such as
                // 8443 is kept.
                var port = PortViewModel.Value;
                var oldDefaultPort = GetDefaultPort(_ssl);
                var shouldUpdatePort = port == oldDefaultPort;

                _ssl = value;

                OnPropertyChanged(nameof(Ssl));

                if (shouldUpdatePort)
                {
                    PortViewModel.Value = GetDefaultPort(_ssl);
                }
            }
        }

        public virtual ILoginInformation PresetLoginInformation
        {
            get { return _presetLoginInformation; }
            set
            {
                // Refills the fields from the new preset, then schedules the crash-reporting
                // setup, autologin and fingerprint login through the task executor.
                _presetLoginInformation = value;
                SetLoginInformation();

                ShowPopUpPerformAutoLogin();
            }
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            private set
            {
                _isLoggedIn = value;
                OnPropertyChanged(nameof(IsLoggedIn));
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public string VersionNumber { get; }

        public bool BackToIntroductionPageButtonIsVisible => _featureSet.CustomerJourney.IsAvailable;

        public string BackToIntroductionPageCaption => Strings.LoginBackToIntrodoctionPageCaption;

        public ICommand BackToIntroductionPageOnClick { get; set; }

        public void SetLoginImagesInTheBackground()
        {
            // Starts the image loading without awaiting it, so the caller returns before any image
            // is set.
            SetLoginImagesAsync().Forget();
        }

        private async Task SetLoginImagesAsync()
        {
            // The hero image, its stretch mode and its flag are set before the logo is fetched, so
            // the logo arrives last.
            HeroImage = await _loginPictureProvider.GetHeroAsync();
            HeroStretchMode = _loginPictureProvider.HeroStretchMode;
            HasHeroImage = _loginPictureProvider.HasHeroImage;
            LogoImage = await _loginPictureProvider.GetLogoAsync();
        }

        private Task StartMaintenanceTask()
        {
            return Task.Run(async () => await _localFileStorageMaintainer.MaintainGlobalAsync());
        }

        private void CreateInputControls()
        {
            // Each field gets its label, a key string and a length limit. Only the password starts
            // with a value, an empty string; the port field has no length limit.
            UsernameViewModel = new StringLoginInputViewModel(Strings.LoginScreenUserNameLabel, "Username") { MaximumLength = 40 };
            PasswordViewModel = new StringLoginInputViewModel(Strings.LoginScreenPasswordLabel, "Password") { MaximumLength = 255, Value = string.Empty };
            ServerViewModel = new StringLoginInputViewModel(Strings.LoginScreenServerLabel, "ServerAddress") { MaximumLength = 140 };
            TenantViewModel = new StringLoginInputViewModel(Strings.LoginScreenTenantLabel, "TenantSetting") { MaximumLength = 256 };
            PortViewModel = new IntLoginInputViewModel(Strings.LoginScreenPortLabel, "PortNumber");
        }

        private void LogEnvironmentInformation()
        {
            // Runs on the thread pool, so reading device and network state does not hold up the
            // constructor.
            Task.Run(() =>
            {
                Logger.Info("device platform: {0}", _platformProvider.Platform);
                Logger.Info("device is phone: {0}", _deviceInfoProvider.IsPhoneDevice);
                Logger.Info("device language: {0}", _deviceInfoProvider.DeviceLanguage);
                Logger.Info("network connected: {0}", _deviceInfoProvider.NetworkConnectionAvailable);
                Logger.Info("wifi connected: {0}", _deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.Wifi));
                Logger.Info("app version: {0}", _appInfoProvider.Version);
                Logger.Info("product version: {0}", _productInformationProvider.ProductVersion);
                Logger.Info("fingerprint login enabled: {0}", _fingerprintService.FingerprintLoginEnabled);
            });
        }

        public void OnViewBindingDone()
        {
            // Applies the preset or last-login values again once the view is bound. With
            // fingerprint login enabled, autologin is then switched off and the saved password
            // deleted. Because of this, SetLastLoginInformation loads no stored password on later
            // starts.
            SetLoginInformation();
            if (_fingerprintService.FingerprintLoginEnabled)
            {
                _lastLoginInformation.AutologinEnabled.Value = false;
                _lastLoginInformation.DeletePasswordFromSecureStorage();
            }
        }

        private async Task ShowPopUpPerformAutoLoginAsync()
        {
            // Crash reporting is set up before any automatic login starts.
            await _crashHandler.SetupCrashReporting();

            // Autologin goes through LoginCommand, which calls OnLogin with its default flags.
            if (_lastLoginInformation.AutologinEnabled.Value)
            {
                LoginCommand.Execute(this);
            }

            // Fingerprint login runs only when it is enabled both in general and for the user,
            // tenant and server now in the fields. OnLogin drops calls while another attempt holds
            // the semaphore, so this call does nothing if the autologin above is still running.
            if (_fingerprintService.FingerprintLoginEnabled && _fingerprintService.FingerprintLoginEnabledForUser(UsernameViewModel.Value, TenantViewModel.Value, ServerViewModel.Value))
            {
                _useFingerprintLogin = true;
                await OnLogin(useFingerprintLogin: true);
            }
        }

        internal async Task OnLogin(bool useCustomSslVerification = false, bool handleCertificateErrors = true, bool useFingerprintLogin = false)
        {
            // Wait(0) returns false at once when another attempt holds the semaphore, and the
            // request is then ignored. The finally releases the semaphore however HandleLogin
            // ends, also when it throws.
            if (_loginSemaphore.Wait(0))
            {
                try
                {
                    await HandleLogin(useCustomSslVerification, handleCertificateErrors, useFingerprintLogin);
                }
                finally
                {
                    _loginSemaphore.Release();
                }
            }
        }

        private async Task HandleLogin(bool useCustomSslVerification, bool handleCertificateErrors, bool useFingerprintLogin)
        {
            _useFingerprintLogin = useFingerprintLogin;
            // Trimming happens before validation, so spaces around the server address do not fail
            // the URL check.
            TrimLoginData();

            // An invalid address fails with the no-connection message, and no server is contacted.
            if (!ServerUrlValidator.IsServerUrlValid(ServerViewModel.Value))
            {
                ErrorMessage = Strings.ErrorMessageLoginNoConnection;
                LoginFormState = LoginFormStates.Error;
                return;
            }

            // A fingerprint login keeps the current form until the prompt succeeds;
            // LoginWithFingerprint sets Loading at that point.
            if (!_useFingerprintLogin)
            {
                LoginFormState = LoginFormStates.Loading;
            }
            ErrorMessage = string.Empty;

            await ContinueLogin(useCustomSslVerification, handleCertificateErrors);
        }

        private async Task ContinueLogin(bool useCustomSslVerification, bool handleCertificateErrors)
        {
            LoginData loginData = null;
            // A fingerprint attempt takes its credentials from the prompt. A failed prompt returns
            // null, which clears _fingerprintLoginData and ends the attempt.
            if (_useFingerprintLogin)
            {
                loginData = await LoginWithFingerprint();
                _fingerprintLoginData = loginData;
                if (loginData == null)
                {
                    return;
                }
            }

            // A later pass without fingerprint, such as the retry after trusting a certificate,
            // reuses the credentials saved by an earlier fingerprint prompt instead of the fields.
            if (_fingerprintLoginData != null)
            {
                loginData = _fingerprintLoginData;
            }

            if (loginData == null)
            {
                // Only when no fingerprint data exists are the web service and credentials built
                // from the form fields.
                loginData = new LoginData(CreateWebService(), CreateCredentials());
            }

            if (_featureSet.HttpRedirectionFeature.IsAvailable)
            {
                // When the server redirects, the user is asked. A refusal ends the attempt and
                // returns to the credentials form. An acceptance rewrites loginData and the fields
                // to the new address.
                var redirectionResult = await _serverRedirectHandler.HandleRedirections(loginData);

                if (redirectionResult.IsRedirected)
                {
                    if (!redirectionResult.UserAllowsRedirection)
                    {
                        LoginFormState = LoginFormStates.Error;
                        ChangeToDefaultState();
                        CancelLogin();
                        return;
                    }
                    UpdateValuesForRedirection(loginData, redirectionResult);
                }
            }

            // The session gets the login data before the backend check. The error and cancellation
            // paths clear it again unless a login has already succeeded.
            _session.LoginData = loginData;

            // When the interval passes before the timer is stopped, OnLoginIsSlow switches the
            // form to SlowLogin. The finally below and OnSuccessfulLogin both stop the timer.
            _loginTimeoutTimer = _timerFactory.CreateTimer(OnLoginIsSlow, LoginTimeoutIntervalMilliseconds, false);

            _certificateManager.ClearLoadedCertificatesIfNeeded(loginData);

            _loginTimeoutTimer.Start();

            // The loop repeats only while useCustomSslVerification is still true at the end of a
            // pass. Example: the first pass throws SSLNotTrustedException with the flag false. The
            // flag becomes true, and continue jumps to the while check, so a second pass loads the
            // user's certificates first. A successful backend check sets the flag back to false,
            // which ends the loop.
            do
            {
                try
                {
                    if (useCustomSslVerification)
                    {
                        await _certificateManager.InitializeCertificatesForUserAsync(loginData, false);
                    }

                    try
                    {
                        // The server certificate is checked only when a network connection is
                        // reported. Without one, the backend call runs without this check.
                        if (_deviceInfoProvider.NetworkConnectionAvailable)
                        {
                            await _certificateManager.CheckServerCertificate(loginData);
                        }

                        _loginCancellationTokenSource = new CancellationTokenSource();
                        await CallCheckLogin(loginData);
                        useCustomSslVerification = false;
                    }
                    catch (SSLNotTrustedException e)
                    {
                        Logger.Warn("encountered untrusted certificate");
                        // The first untrusted certificate leads to one retry with custom
                        // verification. A second one on that retry falls through to the trust
                        // handling below.
                        if (!useCustomSslVerification)
                        {
                            useCustomSslVerification = true;
                            continue;
                        }

                        LoginFormState = LoginFormStates.Error;
                        ChangeToDefaultState();
                        CertificateCheckResult certificateCheckResult = await _certificateManager.CheckCertificateAsync(loginData);
                        // A self-signed certificate shows the two-page trust dialog with trust and
                        // cancel actions. Any other untrusted certificate runs the trust command
                        // directly, which cancels, trusts the URI and retries.
                        if (certificateCheckResult.IsSelfSigned)
                        {
                            ICommand trustSslCommand = CreateTrustSslCommand(e.NotTrustedUri);
                            _certificateManager.ShowTrustSslDialog(certificateCheckResult.SelfSignedCertificateData,
                                Strings.TrustSelfSignedCertificateMessageFirstPageForLogin,
                                Strings.TrustSelfSignedCertificateMessageSecondPageForLogin,
                                trustSslCommand,
                                CancelLoginCommand).Forget();
                        }
                        else
                        {
                            var trustSslCommand = CreateTrustSslCommand(e.NotTrustedUri);
                            trustSslCommand?.Execute(null);
                        }
                        // Leaves the loop. Any new attempt now comes from the trust command
                        // calling OnLogin.
                        break;
                    }
                    catch (SSLSelfSignedCertificateNotValidException e)
                    {
                        Logger.Error("encountered invalid certificate", e);

                        // With handleCertificateErrors true, the error dialog is shown, and its OK
                        // action starts a new attempt.
                        if (handleCertificateErrors)
                        {
                            LoginFormState = LoginFormStates.Error;
                            ShowCertificateErrorDialog(e.Message).Forget();
                            CancelLogin();
                            break;
                        }
                        // When certificate errors are not handled, the loop ends without showing
                        // the dialog again. This is the path the error dialog's retry takes,
                        // through OnLogin(true, false).
                        LoginFormState = LoginFormStates.Error;
                        CancelLogin();
                        break;
                    }
                    catch (Exception e)
                    {
                        // Any other failure resets the flag so the loop cannot repeat, is logged
                        // and is rethrown. Exceptions that no outer clause matches leave
                        // ContinueLogin after the finally runs.
                        useCustomSslVerification = false;
                        Logger.Error("login failed", e);
                        throw;
                    }

                    // These steps run only after the backend has accepted the login. Their
                    // exceptions bypass the inner handlers and go straight to the outer ones. For
                    // example, CheckServerVersion throws the version exceptions caught below.
                    await CheckServerVersion();
                    await InitializeServerLanguage();
                    await MaintainLocalStorage();
                    await OnSuccessfulLogin(loginData);
                }
                catch (Exception exception) when (exception is BackendException || exception is ApplicationInitializationException || exception is NoAutologinRightException || exception is SessionNotInitializedException)
                {
                    // Backend, initialization, autologin-right and session errors show a mapped
                    // message in the Error state.
                    ChangeToErrorState(exception);
                }
                catch (Exception exception) when (exception is TaskCanceledException)
                {
                    // Cancellation, for example CancelLogin cancelling the token passed to
                    // Checklogin, returns to the credentials form without an error message.
                    ChangeToDefaultState();
                    _fingerprintLoginData = null;
                    if (!IsLoggedIn)
                    {
                        _session.LoginData = null;
                    }
                }
                catch (CheckMajorVersionInformationException)
                {
                    // The form passes through Error straight to the credentials form. The dialog
                    // is not awaited, so the pass ends while it is still open.
                    LoginFormState = LoginFormStates.Error;
                    ChangeToDefaultState();
                    _fingerprintLoginData = null;
                    ShowMajorVersionNotSupportedMessage(_serverVersion).Forget();
                }
                catch (CheckMinorVersionInformationException)
                {
                    LoginFormState = LoginFormStates.Error;
                    ChangeToDefaultState();
                    _fingerprintLoginData = null;
                    ShowMinorVersionNotSupportedMessage(_serverVersion).Forget();
                }
                catch (InvalidServerVersionException)
                {
                    LoginFormState = LoginFormStates.Error;
                    ChangeToDefaultState();
                    _fingerprintLoginData = null;
                    // Unlike the major and minor version dialogs, this one is awaited, so the
                    // finally runs only after it closes.
                    await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.InvalidServerVersionErrorMessage);
                }
                finally
                {
                    // Runs on every pass, including continue and break, so the timer stops and the
                    // token source is dropped before any retry.
                    _loginTimeoutTimer.Stop();
                    _loginCancellationTokenSource = null;
                }
            } while (useCustomSslVerification);
        }

        private async Task CallCheckLogin(LoginData loginData)
        {
            // The device id is sent only when the feature is available; otherwise an empty string
            // is passed.
            var deviceId = _featureSet.SendDeviceIdAtLogin.IsAvailable ? _deviceInfoProvider.DeviceId : string.Empty;
            await _backend.Checklogin(loginData, deviceId, _loginCancellationTokenSource.Token);
        }

        private async Task<LoginData> LoginWithFingerprint()
        {
            // Availability is read before the lockout check. A lockout only shows a warning; it
            // does not stop the attempt by itself.
            var fingerprintAvailable = await FingerprintAvailable();
            if (_fingerprintService.IsLockedOutWithDelayNeeded())
            {
                _dialogManager.ShowDialog(Strings.ErrorTitle, Strings.FingerprintTooManyFailedAttemptsMessage);
            }

            // When fingerprint is unavailable, the attempt ends in the Error state and fingerprint
            // mode is turned off.
            if (!fingerprintAvailable)
            {
                LoginFormState = LoginFormStates.Error;
                CancelLogin();
                _useFingerprintLogin = false;
                return null;
            }

            // ReSharper disable once MagicNumber
            await Task.Delay(300);

            // After a 300 ms pause the prompt is shown. Only Succeeded returns login data; any
            // other result ends the attempt in the Error state.
            var result = await _fingerprintService.AuthenticateAsync(Strings.LoginFingerprintDialog);
            if (result.FingerprintAuthenticationResult == FingerprintAuthenticationResult.Succeeded)
            {
                LoginFormState = LoginFormStates.Loading;
                return result.LoginData;
            }
            _useFingerprintLogin = false;
            LoginFormState = LoginFormStates.Error;
            CancelLogin();
            return null;
        }

        private async Task<bool> FingerprintAvailable()
        {
            var availabilityResult = await _fingerprintService.GetAvailabilityAsync();
            var fingerprintIsEnabled = _fingerprintService.FingerprintLoginEnabled;
            // The result is true only when the service reports Available or LockedOut and
            // fingerprint login is enabled. NoFingerprint and every other result give false.
            var enoughFingerprints = availabilityResult == FingerprintAvailabilityResult.Available || availabilityResult == FingerprintAvailabilityResult.LockedOut;
            var noMissingFingerprint = availabilityResult != FingerprintAvailabilityResult.NoFingerprint;
            return enoughFingerprints && noMissingFingerprint && fingerprintIsEnabled;
        }

        private async Task MaintainLocalStorage()
        {
            try
            {
                // Awaiting the constructor's maintenance task here ties it to a successful login.
                // Exceptions from it or from PrepareDatabase are logged and swallowed, so the
                // login goes on.
                await _maintenanceTask;
                await PrepareDatabase();
            }
            catch (Exception e)
            {
                Logger.Error("Exception during local storage maintenance", e);
            }
        }

        private async Task PrepareDatabase()
        {
            // Without the sync framework feature, the storage flag is forced off and no migration
            // runs.
            if (!_featureSet.UseSyncFramework.IsAvailable)
            {
                _applicationStates.UseSyncFrameworkStorage.Value = false;
                return;
            }

            // Migration needs offline mode switched on while the sync framework storage flag is
            // still off.
            if (NeedToMigrateDatabase())
            {
                await IOC.Construct<ToSyncFrameworkMigrator>().Migrate();
            }
        }

        private bool NeedToMigrateDatabase()
        {
            return _settings.OfflineEnabled.Value && !_applicationStates.UseSyncFrameworkStorage.Value && _featureSet.UseSyncFramework.IsAvailable;
        }

        private void InitializeStartupLanguage()
        {
            _languageService.InitializeStartupLanguage();
        }

        private async Task InitializeServerLanguage()
        {
            await _languageService.ChooseLanguage();
        }

        private async Task CheckServerVersion()
        {
            // Null or invalid version information throws InvalidServerVersionException. The major
            // version is checked before the minor one, and the session and last-login values are
            // written only when both checks pass.
            var serverVersionInformation = await _backend.GetServerVersionInformation();
            if (!(serverVersionInformation?.IsValid ?? false))
            {
                throw new InvalidServerVersionException(serverVersionInformation);
            }
            _serverVersion = serverVersionInformation.Version;
            Logger.Info("server version: {0}", _serverVersion);
            if (!_productInformationProvider.IsMajorVersionSupported(_serverVersion))
            {
                throw new CheckMajorVersionInformationException(_serverVersion);
            }
            if (!_productInformationProvider.IsMinorVersionSupported(_serverVersion))
            {
                throw new CheckMinorVersionInformationException(_serverVersion);
            }

            _session.ServerVersion = serverVersionInformation;
            _lastLoginInformation.ServerVersion.Value = _serverVersion;
            _lastLoginInformation.MajorServerVersion.Value = _serverVersion.Major;
        }

        private void TrimLoginData()
        {
            // The username is trimmed with Trim, the tenant and server with the TrimWhiteSpaces
            // extension; null values stay null.
            UsernameViewModel.Value = UsernameViewModel.Value?.Trim();
            TenantViewModel.Value = TenantViewModel.Value?.TrimWhiteSpaces();
            ServerViewModel.Value = ServerViewModel.Value?.TrimWhiteSpaces();
        }

        private void SetLoginInformation()
        {
            // Order of precedence: a preset wins, then saved last-login data; otherwise the fields
            // are reset to defaults.
            if (PresetLoginInformation != null)
            {
                SetDefaultLoginInformation();
                return;
            }
            if (HasLastLoginInformation())
            {
                SetLastLoginInformation();
                return;
            }
            ClearLoginInformation();
        }

        private void ShowPopUpPerformAutoLogin()
        {
            // Handed to the task executor instead of being awaited, so the PresetLoginInformation
            // setter returns at once.
            _taskExecutor.Forget(ShowPopUpPerformAutoLoginAsync);
        }

        private bool HasLastLoginInformation()
        {
            // Last-login data counts as present only when a non-empty host was saved.
            return !string.IsNullOrEmpty(_lastLoginInformation.Host.Value);
        }

        private void SetDefaultLoginInformation()
        {
            UsernameViewModel.Value = PresetLoginInformation.Username;
            PasswordViewModel.Value = PresetLoginInformation.Password;
            ServerViewModel.Value = PresetLoginInformation.Server;
            TenantViewModel.Value = PresetLoginInformation.Tenant;
            PortViewModel.Value = PresetLoginInformation.Port;
            // Ssl is set after the port, so the Ssl setter may still replace a preset port that
            // equals the old default.
            Ssl = PresetLoginInformation.Ssl;
        }

        private void SetLastLoginInformation()
        {
            UsernameViewModel.Value = _lastLoginInformation.UserName.Value;
            ServerViewModel.Value = _lastLoginInformation.Host.Value;
            TenantViewModel.Value = _lastLoginInformation.Tenant.Value;
            PortViewModel.Value = _lastLoginInformation.Port.Value;
            Ssl = _lastLoginInformation.Ssl.Value;
            // The saved password is loaded only when autologin is enabled; otherwise the field is
            // emptied.
            PasswordViewModel.Value = _lastLoginInformation.AutologinEnabled.Value ? _lastLoginInformation.GetPasswordFromSecureStorage() : "";
        }

        private void ClearLoginInformation()
        {
            // The password is left as it is. The port is set to 443 and SSL switched on.
            UsernameViewModel.Value = null;
            ServerViewModel.Value = null;
            TenantViewModel.Value = null;
            PortViewModel.Value = 443;
            Ssl = true;
        }

        private IWebService CreateWebService()
        {
            var webService = _webServiceProvider.CreateDefault();
            webService.Host = ServerViewModel.Value;
            // An empty port falls back by SSL: with SSL it becomes 443, without SSL it becomes 80.
            webService.Port = PortViewModel.Value ?? (Ssl ? 443 : 80);
            webService.Ssl = Ssl;

            return webService;
        }

        private Credentials CreateCredentials()
        {
            return new Credentials
            {
                Password = PasswordViewModel.Value,
                UserName = UsernameViewModel.Value,
                Tenant = TenantViewModel.Value
            };
        }

        private void OnLoginIsSlow()
        {
            LoginFormState = LoginFormStates.SlowLogin;
        }

        private void CancelLogin()
        {
            // The token source exists only during a backend check; at any other time this only
            // resets the form.
            _loginCancellationTokenSource?.Cancel();
            ChangeToDefaultState();
        }

        private void ChangeToDefaultState()
        {
            LoginFormState = LoginFormStates.CredentialsForm;
        }

        private void ToggleFormState()
        {
            // Only SettingsForm switches back to the credentials form. Every other state,
            // including Error and Loading, opens the settings form.
            var showCredentialsFormState = LoginFormState == LoginFormStates.SettingsForm;

            LoginFormState = showCredentialsFormState ? LoginFormStates.CredentialsForm : LoginFormStates.SettingsForm;
        }

        private void ChangeToErrorState(Exception exception)
        {
            ErrorMessage = GetErrorMessage(exception);

            LoginFormState = LoginFormStates.Error;
            // An active session keeps its login data; only a login that never succeeded clears it.
            if (!IsLoggedIn)
            {
                _session.LoginData = null;
            }
            _fingerprintLoginData = null;
        }

        private int GetDefaultPort(bool sslEnabled)
        {
            // The Ssl setter uses this to decide whether the port follows an SSL switch.
            if (!sslEnabled)
            {
                return PortConstant.Http;
            }
            return PortConstant.Https;
        }

        private async Task OnSuccessfulLogin(LoginData loginData)
        {
            // Stopped first, so the slow-login state cannot appear while the application
            // initializes.
            _loginTimeoutTimer.Stop();

            await IOC.Construct<ApplicationInitializer>().Initialize(loginData);

            // Custom login images are not downloaded for demo accounts.
            if (!_loginInformationRepository.IsDemoAccount(loginData.WebService.Host, loginData.Credentials.Tenant))
            {
                DownloadNewCustomLoginImages();
            }

            _languageService.UpdateLastLoginLanguage();

            IsLoggedIn = true;
            ChangeToDefaultState();
            // The password field is emptied after login, so the password is not shown again.
            PasswordViewModel.Value = string.Empty;
            _applicationLifecycleService.OnLogin();

            if (_fingerprintService.FingerprintLoginEnabled)
            {
                // With fingerprint login enabled, autologin is turned off in the settings.
                _settings.AutologinEnabled.Value = false;

                // The stored fingerprint password is updated only when it differs from the one
                // just used. Example: a fingerprint login uses _fingerprintLoginData itself, so
                // the passwords match and nothing changes. A typed login leaves
                // _fingerprintLoginData null, so the comparison differs and the update runs.
                if (_fingerprintService.FingerprintLoginEnabledForUser() && _fingerprintLoginData?.Credentials?.Password != loginData.Credentials?.Password)
                {
                    _fingerprintService.UpdateFingerprintPassword();
                }
            }

            _fingerprintLoginData = null;
        }

        private void DownloadNewCustomLoginImages()
        {
            if (_featureSet.CustomLoginImages.IsAvailable)
            {
                _loginPictureProvider.DownloadNewLoginImagesAsync().Forget();
            }
        }

        private async Task ShowCertificateErrorDialog(string message)
        {
            var positiveActionCommand = new SimpleCommand(async () => await OnLogin(true, false));

            // The message is the generic invalid-certificate text, a blank line, then the
            // exception's message.
            var dialogVM = DialogBuilder.CreateDialog(Strings.ErrorTitle, $"{Strings.InvalidSSLCertificateErrorMessage}\n\n{message}")
                .WithPositiveAction(Strings.DialogOkButtonText, positiveActionCommand)
                .Build();

            await _dialogManager.ShowDialogAsync(dialogVM);
        }

        private ICommand CreateTrustSslCommand(Uri uri)
        {
            return new SimpleCommand(async () =>
            {
                // The running attempt is cancelled first. If trusting fails as an invalid
                // certificate, an error dialog ends the attempt; otherwise the login restarts with
                // custom SSL verification.
                CancelLogin();

                try
                {
                    await _certificateManager.TrustCertificateAsync(uri, null);
                }
                catch (SSLSelfSignedCertificateNotValidException)
                {
                    await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.InvalidSSLCertificateErrorMessage);
                    return;
                }
                await OnLogin(true);
            });
        }

        private async Task ShowMajorVersionNotSupportedMessage(Version serverVersion)
        {
            // The feature flag picks between a dialog with a store button and a plain error
            // dialog.
            var dialogVM = _featureSet.NavigateToDeveloperPageOnNotSupportedServerVersion.IsAvailable ? 
                CreateMajorVersionNotSupportedMessageWithStoreRedirection(serverVersion) : 
                CreateMajorVersionNotSupportedMessage(serverVersion);

            await _dialogManager.ShowDialogAsync(dialogVM);
        }

        private DialogViewModel CreateMajorVersionNotSupportedMessageWithStoreRedirection(Version serverVersion)
        {
            // The message template receives the major version in x style, for example "x2" for
            // version 12.3.
            var text = string.Format(_appSpecificStrings.ErrorMessageMajorServerVersionNotSupportedWithStoreRedirection, GetMajorVersionNumberInXStyle(serverVersion));
            return DialogBuilder.CreateDialog(Strings.ErrorTitle, text)
                .WithPositiveAction(Strings.DialogGoToStoreButton, OpenZaldetorDeveloperPageInAppStoreCommand)
                .WithNegativeAction(Strings.DialogCancel)
                .Build();
        }

        private DialogViewModel CreateMajorVersionNotSupportedMessage(Version serverVersion)
        {
            var text = string.Format(_appSpecificStrings.ErrorMessageMajorServerVersionNotSupported, GetMajorVersionNumberInXStyle(serverVersion));
            return DialogBuilder.CreateDialog(Strings.ErrorTitle, text).Build();
        }

        private async Task ShowMinorVersionNotSupportedMessage(Version serverVersion)
        {
            // Shows both the server version and the app's product version in x style.
            await _dialogManager.ShowDialogAsync(Strings.ErrorTitle,
                string.Format(_appSpecificStrings.ErrorMessageMinorServerVersionNotSupported,  GetVersionNumberInXStyle(serverVersion), GetVersionNumberInXStyle(_productInformationProvider.ProductVersion)));
        }

        private ICommand OpenZaldetorDeveloperPageInAppStoreCommand => new SimpleCommand(OpenZaldetorDeveloperPageInAppStore);

        public bool UseCompleteLoginForm
        {
            get { return _useCompleteLoginForm; }
            set
            {
                _useCompleteLoginForm = value;
                OnPropertyChanged( nameof(UseCompleteLoginForm) );
            }
        }

        private void OpenZaldetorDeveloperPageInAppStore()
        {
            _systemServices.OpenStoreZaldetorDeveloperPage();
        }

        private string GetErrorMessage(Exception exception)
        {
            // The checks run in order and the first match wins. Exception types not listed here
            // get the no-connection message.
            if (exception is TooManyFailedLoginAttemptsException)
            {
                return Strings.TooManyLoginAttemptsError;
            }

            if (exception is UnauthenticatedException || exception is InvalidServerDataException)
            {
                return Strings.ErrorMessageLoginIncorrectLoginData;
            }

            if (exception is NoConnectionException)
            {
                return Strings.ErrorMessageLoginNoConnection;
            }

            if (exception is ApplicationInitializationException || exception is SessionNotInitializedException)
            {
                return Strings.ErrorMessageLoginAppInitializationFailed;
            }

            if (exception is NoMobileAppsLicenseException)
            {
                return Strings.ErrorMessageLoginNoMobileAppsLicense;
            }

            if (exception is SslConnectionException)
            {
                return Strings.ErrorMessageLoginSSLGenericException;
            }

            if (exception is MalformedResponseException)
            {
                return Strings.ErrorMessageLoginNoConnection;
            }

            if (exception is NoAutologinRightException)
            {
                // Side effect: the password field is cleared before the autologin-disabled message
                // is returned.
                PasswordViewModel.Value = string.Empty;
                return Strings.AutologinOnServerDisabledDialogMessage;
            }

            return Strings.ErrorMessageLoginNoConnection;
        }

        private string GetVersionNumberInXStyle(Version version)
        {
            // Version.Build is -1 when a version has only two parts, so the build part is then
            // left out. Example: 12.4.2 gives "x2.4.2" and 12.4 gives "x2.4".
            var displayedVersion = version.Build >= 0
                ? $"{version.Major - 10}.{version.Minor}.{version.Build}"
                : $"{version.Major - 10}.{version.Minor}";
            return "x" + displayedVersion;
        }

        private string GetMajorVersionNumberInXStyle(Version version)
        {
            // Example: major 12 gives "x2".
            var major = version.Major - 10;
            return "x" + major;
        }

        private void UpdateValuesForRedirection(LoginData loginData, RedirectDialogResult redirectDialogResult)
        {
            // When either argument is null, nothing changes.
            if (loginData == null || redirectDialogResult == null)
            {
                return;
            }

            // The redirect target's host, port and SSL setting are copied into loginData, which is
            // also the object the session receives afterwards.
            loginData.WebService.Host = redirectDialogResult.UpdatedWebService.Host;
            loginData.WebService.Port = redirectDialogResult.UpdatedWebService.Port;
            loginData.WebService.Ssl = redirectDialogResult.UpdatedWebService.Ssl;

            ServerViewModel.Value = redirectDialogResult.UpdatedWebService.Host;
            // The port is set before Ssl, so the Ssl setter replaces it only when the redirected
            // port equals the default for the previous SSL value.
            PortViewModel.Value = redirectDialogResult.UpdatedWebService.Port;
            Ssl = redirectDialogResult.UpdatedWebService.Ssl;
        }
    }
}
