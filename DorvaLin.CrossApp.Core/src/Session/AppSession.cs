/*
 * Runs the lifecycle of one app session: it is built from stored parameters, attaches itself to
 * the shared session holder, initializes against the backend, verifies session security on demand,
 * and finishes on logout or switch. InitializeAsync calls AttachAsync first. It then checks login,
 * optionally refreshes metadata caches, and loads version and languages. Next it loads user and
 * server settings in parallel with framework construction, then applies customizations and checks
 * rights and security. Per-session flags live in a static dictionary keyed by session Id, so they
 * outlive an instance. A failed initialization marks the next one to refresh caches, and a switch
 * makes the next verification succeed without prompting. Initialization failures come out as
 * AppSessionInitializationException carrying a display message.
 */
using VelreRa.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Initialization;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;
using DorvaLin.CrossApp.Core.Session.Owner;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Security.Configurator;
using DorvaLin.CrossApp.Core.Session.Security.Verifier;
using DorvaLin.CrossApp.Core.Session.Storage;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.Base.Setting.Server.Property;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata;
using LorleRix.Backend.Server.Feature;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.CrossApp.Core.Session
{
    internal class AppSession : IInternalAppSession, IAppSessionConfigurator
    {
        private static readonly ILogger Logger = LogManager.Get<AppSession>();

        /// <summary>
        /// Shared by every AppSession instance and keyed by session Id, so flags set by one
        /// instance, for example in FinishAsync, are read by a later instance with the same Id.
        /// Flags for one Id are combined bitwise.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AppSessionOptions> SessionOptions = new ConcurrentDictionary<string, AppSessionOptions>();

        private readonly IBackendSession _backendSession;
        private readonly ISessionHolder _sessionHolder;

        private readonly IAppSessionParameterStorage _appSessionParameterStorage;
        private readonly ICustomizationsService _customizationsService;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ISessionSecurityConfigurator _sessionSecurityConfigurator;
        private readonly IWindowManager _windowManager;

        private readonly IBackend _backend;

        private readonly IOnlineBackend _onlineBackend;


        private readonly IProductConfiguration _productConfiguration;

        private readonly IOfflineManager _offlineManager;

        private readonly IServerFeatureSet _serverFeatureSet;

        private readonly ILanguageService _languageService;

        private readonly ISessionSecurityVerifier _sessionSecurityVerifier;

        private readonly IDatabaseRepository _databaseRepository;
        private readonly IMetadataCachingController _metadataCachingController;

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// Not readonly because StoreSecurityAsync replaces it after the user reconfigures
        /// security.
        /// </summary>
        private ISessionSecurity _sessionSecurity;
        private readonly DorvaLin.CrossApp.Core.Session.Storage.ISessionStorage _sessionStorage;
        private readonly IAppHttpSessionController _httpSessionController;
        private readonly ServerSettings _serverSettings;

        /// <summary>
        /// Set by Logout and read in InitializeAsync's catch block, where it marks the thrown
        /// exception and stops the metadata-refresh flag from being set.
        /// </summary>
        private bool _logoutRequested;

        /// <summary>
        /// Holds the verification in flight, so a VerifyAsync call made while another is pending
        /// awaits the same task instead of starting a second verification.
        /// </summary>
        private Task<SessionSecurityVerificationResult> _currentVerificationTask;

        internal string Id { get; }
        public bool Temporary { get; }

        public DorvaLin.Core.Base.Session.ISessionOwner Owner { get; private set; }

        public IAppSessionConfigurator Configurator => this;

        public event EventHandler LogoutRequested;

        public AppSession(IBackendSession backendSession, ISessionHolder sessionHolder, IAppHttpSessionControllerFactory appHttpSessionControllerFactory, IBackend backend, IOnlineBackend onlineBackend,
            IProductConfiguration productConfiguration, IOfflineManager offlineManager, IServerFeatureSet serverFeatureSet, ILanguageService languageService,
            ISessionSecurityVerifier sessionSecurityVerifier, IDatabaseRepository databaseRepository, IAppSessionParameterStorage appSessionParameterStorage, ICustomizationsService customizationsService,
            ICrossAppControlFactory crossAppControlFactory, ICrossControlFactory crossControlFactory, ISessionSecurityConfigurator sessionSecurityConfigurator, IWindowManager windowManager, IMetadataCachingController metadataCachingController,
            IDeviceInfoProvider deviceInfoProvider, AppSessionParameters parameters)
        {
            _backendSession = backendSession;
            _sessionHolder = sessionHolder;

            _appSessionParameterStorage = appSessionParameterStorage;
            _customizationsService = customizationsService;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _sessionSecurityConfigurator = sessionSecurityConfigurator;
            _windowManager = windowManager;

            _backend = backend;
            _onlineBackend = onlineBackend;

            _productConfiguration = productConfiguration;

            _offlineManager = offlineManager;

            _serverFeatureSet = serverFeatureSet;

            _languageService = languageService;

            _sessionSecurityVerifier = sessionSecurityVerifier;

            _databaseRepository = databaseRepository;
            _metadataCachingController = metadataCachingController;

            _deviceInfoProvider = deviceInfoProvider;

            Id = parameters.Id;
            Temporary = parameters.Temporary;

            _sessionSecurity = parameters.Security;
            _sessionStorage = parameters.Storage;
            // The factory receives this instance together with the parameters.
            _httpSessionController = appHttpSessionControllerFactory.Create(parameters, this);
            _serverSettings = new ServerSettings(_backendSession);

            // The owner starts from the owner parameters persisted under this Id.
            // LoadCurrentUserAsync replaces it and stores the new values back, so the next
            // construction with the same Id sees them.
            Owner = new StoredSessionOwner(appSessionParameterStorage.GetOwnerParameters(Id));
        }

        public void Logout()
        {
            // The flag is set before the event is raised, so an initialization that fails during
            // or after the handlers still sees it.
            _logoutRequested = true;
            LogoutRequested?.Invoke(this, EventArgs.Empty);
        }

        public async Task InitializeAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            Task<FrameworkInitializer> frameworkInitializerTask = null;

            try
            {
                await AttachAsync();

                // FrameworkInitializer is constructed on a thread-pool thread while the login
                // check and backend initialization run. It is awaited further down, and a
                // construction exception surfaces at that await.
                frameworkInitializerTask = Task.Run(() => IOC.Construct<FrameworkInitializer>(), cancellationToken);

                await CheckLoginAsync(cancellationToken);

                // The flag is consumed here, so the refresh requested by an earlier failed
                // initialization runs once.
                if (GetAndUnsetSessionOption(AppSessionOptions.UpdateMetadataCachesOnNextInitialization))
                {
                    await UpdateMetadataCachesAsync(cancellationToken);
                }

                // Automatic cache updates stay off while backend data and settings load. Disposing
                // the returned object at the end of the using block re-enables them, also when an
                // exception leaves the block.
                using (_metadataCachingController.DisableAutomaticCacheUpdates())
                {
                    // Version and languages are loaded before the parallel loads. An invalid or
                    // too-old server version throws here, and none of the settings below are
                    // loaded.
                    await InitializeBackendAsync(_backend, cancellationToken);

                    // LoadCurrentUserAsync and LoadGeneralSettingsAsync let failures propagate and
                    // fail initialization through WhenAll. The SmartSearch and dossier loads log
                    // failures and fall back to empty settings objects.
                    await Task.WhenAll(
                        LoadCurrentUserAsync(cancellationToken),
                        LoadGeneralSettingsAsync(cancellationToken),
                        LoadSmartSearchSettings(cancellationToken),
                        LoadDossierSettingsAsync(cancellationToken)
                    );

                    var frameworkInitializer = await frameworkInitializerTask;

                    // Currency and country settings do not depend on the framework initializer, so
                    // they load alongside it. Both swallow their own failures.
                    await Task.WhenAll(
                        frameworkInitializer.InitializeAsync(),
                        LoadCurrencySettingsAsync(cancellationToken),
                        LoadCountrySettingsAsync(cancellationToken)
                    );
                }

                await _customizationsService.ApplySessionCustomizationsAsync(_sessionStorage);

                // Rights and security checks read _sessionHolder.Owner, so they must follow
                // LoadCurrentUserAsync, which sets the owner with its current privileges.
                await CheckRightsAsync();
                await CheckSecurityAsync();

                SetupBackendSessionSettings();

                frameworkInitializerTask = null;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged: it is not wrapped and does not schedule a
                // metadata refresh.
                throw;
            }
            catch (Exception e)
            {
                // Exceptions already of the session type, such as the ones thrown by
                // LoadVersionAsync or CheckForMobileAppsLicenseAsync, keep their display message.
                // Any other exception is mapped by WrapInitializationException.
                var initializationException = e as AppSessionInitializationException ?? WrapInitializationException(e);

                if (_logoutRequested)
                {
                    initializationException.LogoutRequested = true;
                }
                else
                {
                    // Any failure that was not caused by a logout asks the next InitializeAsync
                    // for this Id to refresh metadata caches first.
                    SetSessionOption(AppSessionOptions.UpdateMetadataCachesOnNextInitialization);
                }

                if (e == initializationException)
                {
                    // A bare rethrow keeps the original stack trace when the caught exception
                    // needs no wrapping.
                    throw;
                }

                throw initializationException;
            }
        }

        private async Task CheckLoginAsync(CancellationToken cancellationToken)
        {
            await _backend.CheckLogin(cancellationToken);
        }

        private async Task UpdateMetadataCachesAsync(CancellationToken cancellationToken)
        {
            // Without a server connection the refresh is skipped. Any failure is logged and
            // swallowed, so initialization continues with the existing caches.
            if (_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                try
                {
                    // This writes the online server's version into the session metadata and
                    // initializes the language service from it. The later
                    // InitializeBackendAsync(_backend) call overwrites both.
                    await InitializeBackendAsync(_onlineBackend, cancellationToken);

                    await _metadataCachingController.UpdateCachesAsync();
                }
                catch (Exception exception)
                {
                    Logger.Error("Failed updating metadata.", exception);
                }
            }
        }

        /// <summary>
        /// Version goes first. If it throws, languages are not loaded.
        /// </summary>
        private async Task InitializeBackendAsync(IBackend backend, CancellationToken cancellationToken)
        {
            await LoadVersionAsync(backend, cancellationToken);
            await LoadLanguagesAsync(backend, cancellationToken);
        }

        private async Task LoadVersionAsync(IBackend backend, CancellationToken cancellationToken)
        {
            var serverVersion = await backend.GetServerVersionInformation(null, cancellationToken);
            // A missing or invalid version result fails initialization with the invalid-server
            // message.
            if (serverVersion == null || !serverVersion.IsValid)
            {
                throw new AppSessionInitializationException("Server version is not valid.")
                {
                    DisplayMessage = Strings.InvalidServerVersionErrorMessage,
                };
            }

            Logger.Info($"Server version: {serverVersion.Version}");

            // A null minimum turns the check off. Otherwise a server version that compares below
            // the configured minimum fails initialization with the server-too-old message.
            if (_productConfiguration.MinimumServerVersion != null && serverVersion.Version.CompareTo(_productConfiguration.MinimumServerVersion) < 0)
            {
                throw new AppSessionInitializationException($"Server version {serverVersion.Version} is older than minimum version {_productConfiguration.MinimumServerVersion}.")
                {
                    DisplayMessage = Strings.ErrorMessageServerTooOld
                };
            }

            // The version is stored only after both checks have passed.
            _backendSession.Metadata.ServerVersion = serverVersion;
        }

        private async Task LoadLanguagesAsync(IBackend backend, CancellationToken cancellationToken)
        {
            try
            {
                var supportedLanguages = await backend.GetServerSupportedLanguages(null, cancellationToken);

                _languageService.InitializeWithServerLanguages(supportedLanguages);
            }
            catch (Exception e)
            {
                Logger.Error("Failed loading server languages.", e);

                // On failure the language service is still initialized, with an empty list, so the
                // session can go on.
                _languageService.InitializeWithServerLanguages(new ServerSupportedLanguage[0]);
            }
        }

        private async Task LoadCurrentUserAsync(CancellationToken cancellationToken)
        {
            var currentUser = await _backend.GetUserSelf(null, cancellationToken);

            _backendSession.Metadata.CurrentUser = currentUser;

            // This name comes from the owner that AttachAsync placed in the holder, which was
            // built from stored owner parameters. A name that is set is reused without asking the
            // server.
            string databaseName = _sessionHolder.Owner.DatabaseName;

            if (string.IsNullOrEmpty(databaseName))
            {
                // Without a stored name there are three cases. If the server puts the display name
                // in the permission owner, the user's Client value is the name. Else, if database
                // list loading is available, Client is treated as a database guid and looked up.
                // Otherwise the name is empty.
                if (_serverFeatureSet.PermissionOwnerContainsClientDisplayName.IsAvailable)
                {
                    databaseName = currentUser.Client;
                }
                else if (_serverFeatureSet.DatabaseListLoading.IsAvailable)
                {
                    databaseName = await LoadDatabaseNameAsync(currentUser.Client, cancellationToken);
                }
                else
                {
                    databaseName = string.Empty;
                }
            }

            Owner = new CurrentUserSessionOwner(currentUser, databaseName);

            // The holder gets the new owner before the rights checks, which read its privileged
            // operations.
            _sessionHolder.SetOwner(Owner);

            var ownerParameters = new SessionOwnerParameters(Owner.Guid, Owner.Oid, Owner.DisplayName, Owner.DatabaseName);
            _appSessionParameterStorage.StoreOwnerParameters(Id, ownerParameters);

            // Temporary sessions skip the authentication upgrade check.
            if (!Temporary)
            {
                await _httpSessionController.CheckAuthUpgradeAsync();
            }
        }

        private async Task<string> LoadDatabaseNameAsync(string databaseGuid, CancellationToken cancellationToken)
        {
            try
            {
                var databases = await _onlineBackend.GetServerDatabases(cancellationToken);

                // Guids are compared case-insensitively. A null guid matches nothing, and no match
                // yields an empty name.
                var database = databases.FirstOrDefault(d => databaseGuid?.Equals(d.GGuid, StringComparison.OrdinalIgnoreCase) ?? false);

                return database?.Name ?? string.Empty;
            }
            catch (Exception e)
            {
                // A failed database list request is logged and gives an empty name, so loading the
                // current user still succeeds.
                Logger.Error("Failed loading databases.", e);

                return string.Empty;
            }
        }

        private async Task LoadGeneralSettingsAsync(CancellationToken cancellationToken)
        {
            var backendSessionMetadata = _backendSession.Metadata;

            var generalSettings = await _backend.GetGeneralSettings(null, cancellationToken);

            // Unlike the other setting loads, a failure here is not caught and fails
            // initialization.
            backendSessionMetadata.GeneralSettings = generalSettings;
        }

        private async Task LoadSmartSearchSettings(CancellationToken cancellationToken)
        {
            try
            {
                _serverSettings.SmartSearch = await _backend.GetSmartSearchSettings(null, cancellationToken);
            }
            catch (Exception e)
            {
                Logger.Error("Failed loading SmartSearch settings.", e);

                // On failure an empty settings object replaces any previous value, so consumers
                // find an object rather than null.
                _serverSettings.SmartSearch = new SmartSearchSettingsObject();
            }
        }

        private async Task LoadCurrencySettingsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A backend that does not support currency settings is ignored without logging.
                // Other failures are logged. In both cases Currency keeps its previous value.
                _serverSettings.Currency = await _backend.GetCurrencySettings(null, cancellationToken);
            }
            catch (NotSupportedOnBackendException)
            {
            }
            catch (Exception e)
            {
                Logger.Error("Failed loading currency settings.", e);
            }
        }

        private async Task LoadDossierSettingsAsync(CancellationToken cancellationToken)
        {
            try
            {
                _serverSettings.Dossier = await _backend.GetDossierSettings(false, null, cancellationToken);
            }
            catch (Exception e)
            {
                // As with SmartSearch, a failed dossier load leaves an empty settings object.
                _serverSettings.Dossier = new DossierSettingsObject();

                Logger.Error("Failed loading dossier settings.", e);
            }
        }

        private async Task LoadCountrySettingsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Same handling as currency: unsupported backends are ignored silently, other
                // errors are logged, and Countries is left unchanged.
                _serverSettings.Countries = await _backend.GetCountrySettings(null, cancellationToken);
            }
            catch (NotSupportedOnBackendException)
            {
            }
            catch (Exception e)
            {
                Logger.Error("Failed loading countries settings.", e);
            }
        }

        private async Task CheckRightsAsync()
        {
            // If the license check throws, the offline permission check is not reached. Offline
            // has already been disabled by then.
            await CheckForMobileAppsLicenseAsync();
            await CheckForOfflinePermissionAsync();
        }

        private async Task CheckForMobileAppsLicenseAsync()
        {
            if (!_sessionHolder.Owner.IsPrivilegedOperationAvailable("ALLOWMOBILEAPPS"))
            {
                // Offline mode is disabled before the exception is thrown, so a user without the
                // license leaves with offline turned off.
                await _offlineManager.DisableOfflineAsync();

                throw new AppSessionInitializationException("User has no mobile apps license.")
                {
                    DisplayMessage = Strings.ErrorMessageLoginNoMobileAppsLicense
                };
            }
        }

        private async Task CheckForOfflinePermissionAsync()
        {
            // Missing offline permission only turns offline mode off. Initialization continues.
            if (!_sessionHolder.Owner.IsPrivilegedOperationAvailable("ALLOWMOBILEAPPSOFFLINE"))
            {
                await _offlineManager.DisableOfflineAsync();
            }
        }

        private async Task CheckSecurityAsync()
        {
            // The first branch applies when no security is configured, the server knows the
            // auto-login privilege, and the user no longer has it. The user must then pick a new
            // security type on a modal page. Otherwise, security flagged for reconfiguration is
            // reconfigured with the same type.
            if (_sessionSecurity.Type == SessionSecurityType.None && _serverFeatureSet.AutoLoginPrivilegedOperation.IsAvailable && !_sessionHolder.Owner.IsPrivilegedOperationAvailable("ALLOWAUTOLOGIN"))
            {
                await ReconfigureSecurityForRemovedAutoLoginRightAsync();
            }
            else if (_sessionSecurity.NeedsReconfiguration)
            {
                await ReconfigureSecurityAsync(_sessionSecurity);
            }
        }

        private async Task ReconfigureSecurityForRemovedAutoLoginRightAsync()
        {
            var page = new SessionSecurityConfiguratorPage(_crossAppControlFactory, _crossControlFactory, _sessionSecurityConfigurator, Owner, _sessionHolder.ServerPasswordVerifier);

            var sessionSecurity = await _windowManager.ShowModalPageAsync<ISessionSecurity>(page);

            // Closing the page without a result fails initialization, because the session would
            // otherwise keep a security type the user is no longer allowed.
            if (sessionSecurity == null)
            {
                throw new AppSessionInitializationException("No new session security configured.");
            }

            await StoreSecurityAsync(sessionSecurity);
        }

        private async Task ReconfigureSecurityAsync(DorvaLin.CrossApp.Core.Session.Security.ISessionSecurity sessionSecurity)
        {
            // The user is told first, then the configurator runs for the existing type. A null
            // result keeps the current security without error.
            await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.SecurityTypeNeedsReconfigurationText);

            sessionSecurity = await _sessionSecurityConfigurator.ConfigureAsync(sessionSecurity.Type, this._sessionHolder.ServerPasswordVerifier);

            if (sessionSecurity != null)
            {
                await StoreSecurityAsync(sessionSecurity);
            }
        }

        private void SetupBackendSessionSettings()
        {
            var backendSessionMetadata = _backendSession.Metadata;
            // The additional settings are replaced as a whole. If any link in the settings chain
            // is null, CustomizingFurtherNotesFields is null. Otherwise each configured value is
            // cast to QualifiedFieldName.
            backendSessionMetadata.AdditionalSettings = new BackendAdditionalSettings
            {
                CustomizingFurtherNotesFields = _sessionHolder.Settings?.TextProcessing?.FurtherNotesFields?.Select(value => (QualifiedFieldName)value).ToArray()
            };
        }

        private AppSessionInitializationException WrapInitializationException(Exception exception)
        {
            // The first matching case wins. Only the no-connection, secure-connection and unmapped
            // cases allow the error to be reported.
            switch (exception)
            {
                case NoConnectionException noConnectionException:
                    return new AppSessionInitializationException("No connection.", exception)
                    {
                        DisplayMessage = Strings.ErrorMessageLoginNoConnection,
                        AllowReport = true
                    };

                case MissingLicenseException missingLicenseException:
                    return new AppSessionInitializationException("No mobile apps license.", exception)
                    {
                        DisplayMessage = Strings.ErrorMessageLoginNoMobileAppsLicense
                    };

                case ConnectionSecurityException connectionSecurityException:
                    return new AppSessionInitializationException("Secure connection failed.", exception)
                    {
                        DisplayMessage = Strings.ErrorMessageLoginSSLGenericException,
                        AllowReport = true,
                    };

                case TooManyFailedLoginAttemptsException tooManyFailedLoginAttemptsException:
                    return new AppSessionInitializationException("Too many failed login attempts.", exception)
                    {
                        DisplayMessage = Strings.TooManyLoginAttemptsError
                    };

                case UnauthenticatedException unauthenticatedException:
                    return new AppSessionInitializationException("Unauthenticated.", exception)
                    {
                        DisplayMessage = Strings.ErrorMessageLoginIncorrectLoginData
                    };

                case LorleRix.Backend.Exceptions.TimeoutException timeoutException:
                    return new AppSessionInitializationException("Timeout.", exception)
                    {
                        DisplayMessage = Strings.ErrorMessageConnectionTimedOut
                    };

                // A framework initialization failure caused by a backend timeout gets the same
                // timeout message as a direct timeout.
                case FrameworkInitializationException frameworkInitializationException when frameworkInitializationException.InnerException is LorleRix.Backend.Exceptions.TimeoutException:
                    return new AppSessionInitializationException("Timeout.", exception)
                    {
                        DisplayMessage = Strings.ErrorMessageConnectionTimedOut
                    };
            }

            return new AppSessionInitializationException("Initialization failed.", exception)
            {
                AllowReport = true
            };
        }

        public async Task<SessionSecurityVerificationResult> VerifyAsync()
        {
            // A SkipNextVerification flag, set by FinishAsync on a switch, is consumed here and
            // gives success once. Because it is checked first, the flag is cleared even when
            // security also needs reconfiguration. Security awaiting reconfiguration is not
            // verified.
            if (GetAndUnsetSessionOption(AppSessionOptions.SkipNextVerification) || _sessionSecurity.NeedsReconfiguration)
            {
                return SessionSecurityVerificationResult.Success;
            }

            var currentVerificationTask = _currentVerificationTask;
            if (currentVerificationTask != null)
            {
                // A concurrent caller shares the pending result, including its exception.
                return await currentVerificationTask;
            }

            try
            {
                currentVerificationTask = _sessionSecurityVerifier.VerifyAsync(Owner, _sessionSecurity, _httpSessionController.ServerPasswordVerifier);

                _currentVerificationTask = currentVerificationTask;

                return (await currentVerificationTask);
            }
            finally
            {
                // Cleared after success or failure, so the next call starts a new verification.
                _currentVerificationTask = null;
            }
        }

        public async Task AttachAsync()
        {
            try
            {
                // Databases of the previously attached session are closed first. A failure is
                // logged and attaching goes on.
                await _databaseRepository.CloseDatabasesAsync();
            }
            catch (Exception exception)
            {
                Logger.Error("Failed closing databases on attach.", exception);
            }

            // The holder is pointed at this session's controller, settings and storage before the
            // owner is set.
            _sessionHolder.Setup(this, _httpSessionController, _serverSettings, _sessionStorage);
            _sessionHolder.SetOwner(Owner);
        }

        public async Task DetachAsync()
        {
            // The holder is reset before closing databases, and a failed close is logged without
            // stopping the detach.
            _sessionHolder.Reset();

            try
            {
                await _databaseRepository.CloseDatabasesAsync();
            }
            catch (Exception exception)
            {
                Logger.Error("Failed closing databases on detach.", exception);
            }
        }

        /// <summary>
        /// Reflects the security most recently stored through StoreSecurityAsync.
        /// </summary>
        DorvaLin.CrossApp.Core.Session.Security.SessionSecurityType IAppSessionConfigurator.CurrentSecurityType => _sessionSecurity.Type;

        public async Task StoreSecurityAsync(DorvaLin.CrossApp.Core.Session.Security.ISessionSecurity sessionSecurity)
        {
            // Persisted first, so a storage failure leaves the in-memory security unchanged.
            await _appSessionParameterStorage.StoreSecurityAsync(Id, sessionSecurity);

            _sessionSecurity = sessionSecurity;
        }

        internal static void SetSessionOption(string sessionId, AppSessionOptions options)
        {
            // A new Id gets the given options. An existing entry is combined with OR, so setting
            // KeepTemporarySession after SkipNextVerification leaves both set.
            SessionOptions.AddOrUpdate(sessionId, options, (_, currentOptions) => currentOptions | options);
        }

        internal static void ClearSessionOptions(string sessionId)
        {
            SessionOptions.TryRemove(sessionId, out AppSessionOptions _);
        }

        /// <summary>
        /// Returns true only when every requested flag is set, and clears the requested flags in
        /// either case. For example, current flags A|B with request A returns true and stores B.
        /// Request A|C on current A returns false but still clears A.
        /// </summary>
        internal static bool GetAndUnsetSessionOption(string sessionId, AppSessionOptions options)
        {
            if (!SessionOptions.TryGetValue(sessionId, out AppSessionOptions currentOptions))
            {
                return false;
            }

            var isSet = (currentOptions & options) == options;

            var newOptions = currentOptions & ~options;
            // When no flags remain, the entry is removed rather than stored as Default.
            if (newOptions == AppSessionOptions.Default)
            {
                ClearSessionOptions(sessionId);

                return isSet;
            }

            SessionOptions[sessionId] = newOptions;

            return isSet;
        }

        private void SetSessionOption(AppSessionOptions options)
        {
            SetSessionOption(Id, options);
        }

        private bool GetAndUnsetSessionOption(AppSessionOptions options)
        {
            return GetAndUnsetSessionOption(Id, options);
        }

        public async Task FinishAsync(AppSessionFinishReason finishReason)
        {
            try
            {
                // On logout, non-temporary sessions record their server, database and display name
                // as the last session, then authentication is revoked and customizations are
                // reset. On switch, the next verification for this Id is skipped, and a temporary
                // session is also marked to be kept.
                switch (finishReason)
                {
                    case AppSessionFinishReason.Logout:
                        if (!Temporary)
                        {
                            // Rebuilding the URI from scheme, host and port drops path and query.
                            // GetComponents then gives just scheme and server, with a default port
                            // left out.
                            var endpoint = new UriBuilder(_httpSessionController.Endpoint.Scheme, _httpSessionController.Endpoint.Host, _httpSessionController.Endpoint.Port).Uri;
                            _appSessionParameterStorage.StoreLastSession(endpoint.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped), Owner.DatabaseName, Owner.DisplayName);
                        }

                        await _httpSessionController.RevokeAuthenticationAsync();

                        await _customizationsService.ResetCustomizationsAsync();

                        break;

                    case AppSessionFinishReason.Switch:
                        SetSessionOption(AppSessionOptions.SkipNextVerification);

                        if (Temporary)
                        {
                            SetSessionOption(AppSessionOptions.KeepTemporarySession);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception from either branch is logged and swallowed, so DetachAsync below
                // still runs.
                Logger.Error("Failed to revoke authentication", e);
            }

            await DetachAsync();
        }
    }
}
