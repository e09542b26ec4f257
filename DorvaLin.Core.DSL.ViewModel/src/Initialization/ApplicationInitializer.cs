/*
 * Carries a signed-in user from login to a ready app: login data goes into the shared session, the
 * offline cache is prepared, the current user and settings are fetched, last-login details are
 * recorded, license and offline rights are enforced, and the app definition, property settings and
 * script libraries are loaded before the theme and window manager are set up. The steps share
 * state through the session object, which earlier steps fill and later steps read, so their order
 * matters. Callers tell failures apart by exception type. BackendException and
 * NoAutologinRightException pass through unchanged. Every other exception first triggers offline
 * cache invalidation.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Http;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.Base.Setting.Server.Property;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Definition;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Login.Information;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting.Library;
using DorvaLin.Core.Storage.SettingStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Initialization
{
    /// <summary>
    /// Runs the post-login startup steps in a fixed order; any failure ends initialization with an
    /// exception.
    /// </summary>
    public class ApplicationInitializer
    {
        /// <summary>
        /// Static, so all instances share it; it logs only the initialization failure and a failed
        /// dossier settings load.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<ApplicationInitializer>();

        /// <summary>
        /// Each collaborator is injected once and is readonly, so no step can swap a dependency
        /// partway through initialization.
        /// </summary>
        private readonly IWindowManager _windowManager;
        private readonly AppDefinitionLoader _appDefinitionLoader;
        private readonly ISession _session;
        private readonly IBackend _backend;
        private readonly ILocalBackend _localBackend;
        private readonly ISettings _settings;
        private readonly ILastLoginInformation _lastLoginInformation;
        private readonly ILoginInformationRepository _loginInformationRepository;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly IOfflineTransitionHandler _offlineTransitionHandler;
        private readonly IServerSettingsPropertyLoader _serverSettingsPropertyLoader;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDefinitionRepository _inAppDefinitionRepository;
        private readonly IScriptLibraryRepository _scriptLibraryRepository;

        /// <summary>
        /// Stores the dependencies without calling or checking them. A null argument shows up only
        /// when Initialize reaches the step that uses it. It is then wrapped like any other
        /// failure, after cache invalidation.
        /// </summary>
        public ApplicationInitializer(IWindowManager windowManager,
                                      AppDefinitionLoader appDefinitionLoader,
                                      ISession session,
                                      IBackend backend,
                                      ILocalBackend localBackend,
                                      ISettings settings,
                                      ILastLoginInformation lastLoginInformation,
                                      ILoginInformationRepository loginInformationRepository,
                                      IAvailabilitySet availabilitySet,
                                      INavigationDecisionService navigationDecisionService,
                                      IOfflineTransitionHandler offlineTransitionHandler,
                                      IServerSettingsPropertyLoader serverSettingsPropertyLoader,
                                      IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                      IDefinitionRepository inAppDefinitionRepository,
                                      IScriptLibraryRepository scriptLibraryRepository)
        {
            _windowManager = windowManager;
            _appDefinitionLoader = appDefinitionLoader;
            _session = session;
            _backend = backend;
            _localBackend = localBackend;
            _settings = settings;
            _lastLoginInformation = lastLoginInformation;
            _loginInformationRepository = loginInformationRepository;
            _availabilitySet = availabilitySet;
            _navigationDecisionService = navigationDecisionService;
            _offlineTransitionHandler = offlineTransitionHandler;
            _serverSettingsPropertyLoader = serverSettingsPropertyLoader;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _scriptLibraryRepository = scriptLibraryRepository;
        }

        /// <summary>
        /// Completes only after the window manager is initialized. A thrown exception means the
        /// window manager was not initialized.
        /// </summary>
        public virtual async Task Initialize(LoginData loginData)
        {
            try
            {
                // Login data must be in the session before the cache and backend calls that follow
                // use it.
                SetLoginData(loginData);
                // A failure here is already inside the try, so it is wrapped and followed by cache
                // invalidation like failures in later steps.
                await InitializeCache();
                await InitializeSession();
                // Demo accounts leave the saved last-login details and autologin state untouched.
                if (!IsDemoLogin(loginData))
                {
                    await SaveLastLoginInformation(loginData);
                }
                // License and offline checks need CurrentUser, so they run after
                // InitializeSession.
                await CheckForMobileAppsLicense();
                await CheckForOfflinePermission();
                // Runs after both license checks, so an unlicensed user never triggers a
                // definition load.
                await LoadAppDefinition();
                // Property settings and script libraries load in parallel, both after the app
                // definition.
                await Task.WhenAll(
                    InitializePropertyBasedSettings(),
                    InitializeScriptLibraries()
                );
                // Not awaited. A failure while loading dossier settings never reaches the catch
                // below, because the lazy loader handles it.
                SetUpDossierSettings();
                ApplyCustomization();
                // Reached only when every earlier step succeeded.
                _windowManager.Initialize();
            }
            catch (Exception exception)
            {
                Logger.Error("Error during initialization.", exception);
                // Backend and autologin-right errors are rethrown as they are, without
                // invalidating the cache.
                if (exception is BackendException || exception is NoAutologinRightException)
                {
                    // The bare throw keeps the original stack trace. These two exception types
                    // skip cache invalidation.
                    throw;
                }

                // Any other failure discards the offline cache, then surfaces as
                // ApplicationInitializationException.
                await _offlineTransitionHandler.TryInvalidateCache();

                // An ApplicationInitializationException, such as the one thrown by
                // LoadAppDefinition, is rethrown as it is. Anything else, a NullReferenceException
                // for example, is wrapped with the original passed along. If TryInvalidateCache
                // itself throws, that exception replaces the original.
                if (!(exception is ApplicationInitializationException))
                {
                    throw new ApplicationInitializationException("Unknown initialization exception", exception);
                }
                throw;
            }
        }

        private async Task InitializeCache()
        {
            await _offlineTransitionHandler.TryInitializeCache();
        }

        private async Task LoadAppDefinition()
        {
            await _appDefinitionLoader.Load();

            // Runs only after Load has finished, so the check sees the newly loaded definition.
            if (!_navigationDecisionService.StartupNavigationAvailable())
            {
                throw new ApplicationInitializationException("smartdesign.appselection not found when loading app definition", null);
            }
        }

        private void SetUpDossierSettings()
        {
            // Lazily loaded; a load failure yields empty default settings instead of failing
            // startup.
            _session.Settings.Dossier = new AsyncLazy<DossierSettingsObject>(async () =>
            {
                try
                {
                    return await _backend.GetDossierSettings(false);
                }
                catch (Exception exception)
                {
                    Logger.Error("Couldn't load the dossierSettings", exception);
                    // The catch covers every exception type, not only backend errors, so any load
                    // failure yields the empty default object.
                    return new DossierSettingsObject();
                }
            });
            // Starts the load at once without waiting, so the value is usually ready when first
            // needed.
            _session.Settings.Dossier.Value.Forget();
        }

        private void ApplyCustomization()
        {
            // Reset first so a header color from a previous login does not carry over when none is
            // defined now.
            DorvaLin.Core.Base.Resource.Theme.CurrentTheme.ResetTheme();
            // The null-conditional yields null when no customization is defined. HasValue is then
            // false and the reset theme stays in effect.
            var headerColor = _inAppDefinitionRepository.Customization?.HeaderColor;
            if (headerColor.HasValue)
            {
                DorvaLin.Core.Base.Resource.Theme.CurrentTheme.NavigationBarBackground = headerColor.Value;
            }
        }

        private void SetLoginData(LoginData loginData)
        {
            _session.LoginData = loginData;

            // With offline disabled, this method only assigns the session's login data and stores
            // nothing locally.
            if (_settings.OfflineEnabled.Value)
            {
                _localBackend.StoreLoginData();
            }
        }

        private async Task SaveLastLoginInformation(LoginData loginData)
        {
            // The password is not copied here. It is written only to secure storage, and only when
            // autologin is allowed.
            _lastLoginInformation.UserName.Value = loginData.Credentials.UserName;
            _lastLoginInformation.Tenant.Value = loginData.Credentials.Tenant;
            _lastLoginInformation.Host.Value = loginData.WebService.Host;
            _lastLoginInformation.Port.Value = loginData.WebService.Port;
            _lastLoginInformation.Ssl.Value = loginData.WebService.Ssl;

            // Both the user's setting and the availability set must allow autologin. Example:
            // setting on, AutoLogin unavailable and the saved flag true leads to the else branch.
            // There hadAutologinEnabled is true, the password is deleted, both flags are cleared
            // and NoAutologinRightException propagates.
            if (_settings.AutologinEnabled.Value && _availabilitySet.AutoLogin)
            {
                // The password is saved before the flag is set. If saving throws, the saved
                // autologin flag keeps its earlier value.
                await _lastLoginInformation.SavePasswordToSecureStorage(loginData.Credentials.Password);
                _lastLoginInformation.AutologinEnabled.Value = true;
            }
            else
            {
                // Captured before the flags are cleared; the exception is raised only if autologin
                // had been active and is no longer permitted.
                bool hadAutologinEnabled = _lastLoginInformation.AutologinEnabled.Value && _settings.AutologinEnabled.Value;

                // Runs on every pass through this branch, whether or not a password had been
                // stored.
                await _lastLoginInformation.DeletePasswordFromSecureStorage();
                _settings.AutologinEnabled.Value = false;
                _lastLoginInformation.AutologinEnabled.Value = false;
                if (hadAutologinEnabled)
                {
                    throw new NoAutologinRightException();
                }
            }
        }

        private bool IsDemoLogin(LoginData loginData)
        {
            // An account counts as a demo account by its host and tenant only; the user name is
            // not part of the check.
            return _loginInformationRepository.IsDemoAccount(loginData.WebService.Host, loginData.Credentials.Tenant);
        }

        private async Task InitializeSession()
        {
            // User, general and smart-search settings are fetched concurrently; a failure in the
            // first two aborts initialization.
            await Task.WhenAll(
                InitializeCurrentUser(),
                InitializeGeneralSettings(),
                InitializeSmartSearchSettings());
        }

        private async Task InitializeCurrentUser()
        {
            // Task.WhenAll waits for all three fetches to finish before rethrowing. A failure here
            // therefore does not stop the other two from assigning their session values.
            _session.CurrentUser = await _backend.GetUserSelf();
        }

        private async Task InitializeGeneralSettings()
        {
            _session.Settings.General = await _backend.GetGeneralSettings();
        }

        private async Task InitializeSmartSearchSettings()
        {
            try
            {
                // Only BackendException falls back to default settings. Any other exception still
                // fails the WhenAll in InitializeSession.
                _session.Settings.SmartSearch = await _backend.GetSmartSearchSettings();
            }
            catch (BackendException)
            {
                _session.Settings.SmartSearch = new SmartSearchSettingsObject();
            }
        }

        private async Task CheckForOfflinePermission()
        {
            // Relies on CurrentUser having been set by InitializeSession. Without offline
            // permission startup continues, with offline mode turned off.
            if (!_session.CurrentUser.AllowMobileAppsOffline)
            {
                await _offlineTransitionHandler.DisableOfflineIfEnabledForCurrentSession();
            }
        }

        private async Task CheckForMobileAppsLicense()
        {
            // Offline is disabled before throwing, so no offline data stays usable without a
            // license.
            if (!_session.CurrentUser.AllowMobileApps)
            {
                // Disabling is awaited before the throw, so offline is already off when the
                // exception reaches Initialize.
                await _offlineTransitionHandler.DisableOfflineIfEnabledForCurrentSession();
                throw new NoMobileAppsLicenseException();
            }
        }

        private async Task InitializePropertyBasedSettings()
        {
            // Runs concurrently with InitializeScriptLibraries. If either fails, Initialize's
            // WhenAll waits for both and then rethrows into the catch.
            await _serverSettingsPropertyLoader.LoadSettingsAsync(_objectTypeDefinitionRepository.AvailableObjectTypeNames);
            // Notifies the loader only after the server settings are present.
            _appDefinitionLoader.OnSettingsLoaded();
        }

        private async Task InitializeScriptLibraries()
        {
            // A failure here leaves the property-based settings load unaffected, but
            // initialization still fails once both tasks complete.
            await _scriptLibraryRepository.InitializeAsync();
        }
    }
}
