/*
 * Tracks the MDM app configuration entries whose keys start with "xm_", persists them as JSON, and
 * derives server, port, SSL and tenant login information from them. AddSettings detects changes
 * against the last stored list and dispatches one of two handlers, depending on whether OnLogin or
 * OnLogout was called last. Both handlers switch off stored login shortcuts, show a notification
 * and set a persisted flag that the next OnLogin consumes. OnLoginPageShown must supply the login
 * view model for the not-logged-in handler to check the form state or dismiss its error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using Newtonsoft.Json;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Service.Fingerprint;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.SettingStorage;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.DSL.ViewModel.Service.MdmAppConfig
{
    public class MdmAppConfigService : IMdmAppConfigService
    {
        private static readonly ILogger Logger = LogManager.Get<MdmAppConfigService>();

        /// <summary>
        /// JSON of the last accepted key/value list; a null value means nothing has been saved yet.
        /// </summary>
        private readonly ISetting<string> _savedConfig = SettingConstructor.ASetting<string>("appconfig_serializedConfig").WithDefault(null);
        /// <summary>
        /// Persisted across restarts so that the login after a config change can still switch
        /// autologin off.
        /// </summary>
        private readonly ISetting<bool> _handleNewAppConfigOnLogin = SettingConstructor.ASetting<bool>("appconfig_handleNewAppConfigOnLogin").WithDefault(false);
        private readonly ISession _session;
        private readonly IDialogManager _dialogManager;
        private readonly ILastLoginInformation _lastLoginInformation;
        private readonly ISettings _settings;
        private readonly IFingerprintService _fingerprintService;
        private readonly ITaskExecutor _taskExecutor;
        /// <summary>
        /// Set by OnLoginPageShown; it stays null until then, and the null-conditional checks then
        /// treat the form as not loading.
        /// </summary>
        private LoginViewModel _loginViewModel;
        /// <summary>
        /// Set when a change arrives during a running or automatic login; OnLogin then shows the
        /// logged-in handling instead.
        /// </summary>
        private bool _showAppConfigChangedMessageAfterLogin;
        private ILoginInformation _loginInformation;
        private List<KeyValuePair<string, string>> _previousSettings;
        /// <summary>
        /// Null until OnLogin or OnLogout runs. AddSettings treats null like logged out, but
        /// UserDidLogout does not count it as a logout.
        /// </summary>
        private bool? _isLoggedIn;

        public MdmAppConfigService(ISession session, IDialogManager dialogManager, ILastLoginInformation lastLoginInformation, ISettings settings, IFingerprintService fingerprintService, ITaskExecutor taskExecutor)
        {
            _session = session;
            _dialogManager = dialogManager;
            _lastLoginInformation = lastLoginInformation;
            _settings = settings;
            _fingerprintService = fingerprintService;
            _taskExecutor = taskExecutor;
        }

        /// <summary>
        /// When the saved list is empty, CreateLoginInformationFromSettingsList yields null, so the
        /// getter recomputes on every access until a config exists.
        /// </summary>
        public ILoginInformation LoginInformation
        {
            get
            {
                if (_loginInformation == null)
                {
                    var savedConfig = GetSavedConfigAsList();
                    _loginInformation = CreateLoginInformationFromSettingsList(savedConfig);
                }

                return _loginInformation;
            }
            private set => _loginInformation = value;
        }

        public event AppConfigChangedEventHandler AppConfigChanged;

        public event System.EventHandler LoginCompleted;

        public bool HandleNewAppConfigOnLogin
        {
            get => _handleNewAppConfigOnLogin?.Value ?? false;
            private set => _handleNewAppConfigOnLogin.Value = value;
        }

        /// <summary>
        /// The same list instance is cleared and refilled by AddSettings, so later comparisons
        /// always see the latest accepted config.
        /// </summary>
        private List<KeyValuePair<string, string>> PreviousSettings
        {
            get
            {
                if (_previousSettings == null)
                {
                    _previousSettings = GetSavedConfigAsList() ?? new List<KeyValuePair<string, string>>();
                }

                return _previousSettings;
            }
        }

        /// <summary>
        /// Order matters: login information and PreviousSettings are updated and saved before the
        /// handler is dispatched, so the handler reads the new values. The handler goes through the
        /// task executor's Forget and is not awaited here.
        /// </summary>
        public void AddSettings(Dictionary<string, string> dictionary)
        {
            if (dictionary == null) return;

            var configValues = GetXmConfigValues(dictionary);

            // For example, an unchanged MDM push returns here without saving, showing a dialog or
            // logging.
            if (!HasXmAppConfigChanged(configValues)) return;

            LoginInformation = CreateLoginInformationFromSettingsList(configValues);

            PreviousSettings.Clear();
            PreviousSettings.AddRange(configValues);

            SaveMdmConfig(configValues);

            if (_isLoggedIn.HasValue && _isLoggedIn.Value)
            {
                _taskExecutor.Forget(OnAppConfigChangedWhileLoggedIn);
            }
            else
            {
                _taskExecutor.Forget(OnAppConfigChangedWhileNotLoggedIn);
            }

            Logger.Info("Received new MDM appConfig");
        }

        /// <summary>
        /// LoginCompleted is raised before any deferred change handling runs.
        /// </summary>
        public void OnLogin()
        {
            _isLoggedIn = true;

            LoginCompleted?.Invoke(this, System.EventArgs.Empty);

            if (_showAppConfigChangedMessageAfterLogin)
            {
                _taskExecutor.Forget(OnAppConfigChangedWhileLoggedIn);
                _showAppConfigChangedMessageAfterLogin = false;
            }

            // The flag is reset unconditionally afterwards, so it applies to exactly one login.
            if (HandleNewAppConfigOnLogin) // This can only be true if the user logged in with a server from the mdm appConfig  
            {
                SwitchOffAutoLogin();
            }

            HandleNewAppConfigOnLogin = false;
        }

        public void OnLogout()
        {
            _isLoggedIn = false;
        }

        public void OnLoginPageShown(LoginViewModel loginViewModel)
        {
            _loginViewModel = loginViewModel;
        }

        /// <summary>
        /// Skipped when the new config matches the last login's server, port, SSL and tenant, since
        /// nothing the user would log into has changed.
        /// </summary>
        private async Task OnAppConfigChangedWhileNotLoggedIn()
        {
            if (IsLastLoginInformationEqualToMdmAppConfigReceivedFromServer())
            {
                return;
            }

            _fingerprintService.CancelFingerprintAuthentication();

            SwitchOffFingerprintLogin();

            HandleNewAppConfigOnLogin = true;

            // This check ignores the (very) short time window between the start of the app and the onCreateMethod in the PlatformSpecificImplementation, 
            // when the loginFormstate is not set yet, although a login request could be already running
            // (Unfortunately, a race condition cannot be ruled out in all cases) 
            if (LoginFormIsLoading() || WillAutoLogin())
            {
                _showAppConfigChangedMessageAfterLogin = true;
                return;
            }

            // This continues with hiding the error message, although retried logins have no error messages yet
            _loginViewModel?.ErrorMessageDismissCommand?.Execute(null);

            // AppConfigChanged is raised only after the dialog task completes, carrying the login
            // information built from the new config.
            await ShowAppConfigChangedNotification();

            AppConfigChanged?.Invoke(this, new AppConfigChangedEventArgs(LoginInformation));
        }

        private bool LoginFormIsLoading()
        {
            return _loginViewModel?.LoginFormState == DorvaLin.Core.DSL.ViewModel.Login.LoginFormStates.Loading ||
                   _loginViewModel?.LoginFormState == DorvaLin.Core.DSL.ViewModel.Login.LoginFormStates.SlowLogin;
        }

        /// <summary>
        /// With _isLoggedIn still null (a fresh start), this is true whenever autologin is enabled;
        /// after OnLogout it is always false.
        /// </summary>
        private bool WillAutoLogin()
        {
            return _lastLoginInformation.AutologinEnabled.Value && !UserDidLogout();
        }

        private bool UserDidLogout()
        {
            return _isLoggedIn.HasValue && !_isLoggedIn.Value;
        }

        /// <summary>
        /// Returns false when either side is missing, so the change handling goes ahead.
        /// </summary>
        private bool IsLastLoginInformationEqualToMdmAppConfigReceivedFromServer()
        {
            if (_lastLoginInformation == null || _lastLoginInformation.IsEmpty || LoginInformation == null)
            {
                return false;
            }

            return LoginInformation.Server == _lastLoginInformation.Host.Value &&
                   LoginInformation.Port == _lastLoginInformation.Port.Value &&
                   LoginInformation.Ssl == _lastLoginInformation.Ssl.Value &&
                   LoginInformation.Tenant == _lastLoginInformation.Tenant.Value;
        }

        /// <summary>
        /// Compares against the active session rather than the last login. If nothing differs, no
        /// settings are touched and no dialog is shown.
        /// </summary>
        private async Task OnAppConfigChangedWhileLoggedIn()
        {
            if (!LoginDataChanged()) return;

            SwitchOffAutoLogin();
            SwitchOffFingerprintLogin();

            await ShowAppConfigChangedNotification();

            HandleNewAppConfigOnLogin = true;
        }

        /// <summary>
        /// A null LoginInformation counts as unchanged, since there is nothing to compare against.
        /// </summary>
        private bool LoginDataChanged()
        {
            if (LoginInformation == null) return false;

            return !(_session.LoginData.WebService.Host == LoginInformation.Server &&
                     _session.LoginData.WebService.Ssl == LoginInformation.Ssl &&
                     _session.LoginData.WebService.Port == LoginInformation.Port &&
                     _session.LoginData.Credentials.Tenant == LoginInformation.Tenant);
        }

        private async Task ShowAppConfigChangedNotification()
        {
            var dialog = DialogBuilder.CreateDialog(Strings.MdmAppConfigChangedNotificationTitle, Strings.MdmAppConfigChangedNotificationMessage).Build();
            await _dialogManager.ShowDialogAsync(dialog);
        }

        /// <summary>
        /// Returns an empty list when nothing has been saved, so callers need not check for null in
        /// that case.
        /// </summary>
        private List<KeyValuePair<string, string>> GetSavedConfigAsList()
        {
            if (_savedConfig.Value != null)
            {
                return JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(_savedConfig.Value);
            }

            return new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Unknown keys are ignored, and a repeated key keeps its last value. For example,
        /// [("xm_serverHost","h"),("xm_serverPort","abc")] gives server "h", port null
        /// (unparsable), SSL false (missing) and tenant "". The user name is taken over from the
        /// last login.
        /// </summary>
        private ILoginInformation CreateLoginInformationFromSettingsList(List<KeyValuePair<string, string>> xmSettings)
        {
            if (xmSettings == null || !xmSettings.Any()) return null;

            string server = null;
            int? port = null;
            bool? ssl = null;
            string tenant = string.Empty;
            string userName = _lastLoginInformation?.UserName?.Value ?? string.Empty;

            foreach (var setting in xmSettings)
            {
                switch (setting.Key)
                {
                    case "xm_serverHost":
                        server = setting.Value;
                        break;
                    case "xm_serverPort":
                        port = ConvertToInt(setting.Value);
                        break;
                    case "xm_serverSsl":
                        ssl = ConvertToBool(setting.Value);
                        break;
                    case "xm_tenant":
                        tenant = setting.Value;
                        break;
                }
            }

            return new DorvaLin.Core.DSL.ViewModel.Login.Information.LoginInformation(userName, "", server, tenant, port, ssl.GetValueOrDefault());
        }

        private void SaveMdmConfig(IEnumerable<KeyValuePair<string, string>> mdmAppConfig)
        {
            _savedConfig.Value = JsonConvert.SerializeObject(mdmAppConfig);
        }

        /// <summary>
        /// An empty or unparsable value yields null, for example "abc" gives null and "443" gives
        /// 443.
        /// </summary>
        private int? ConvertToInt(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            if (!int.TryParse(stringValue, out int result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Accepts "1", "0", "true" or "false" in any case. Anything else, such as "yes", yields
        /// null, which the caller turns into false.
        /// </summary>
        private bool? ConvertToBool(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            if (stringValue.Equals("1", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (stringValue.Equals("0", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (stringValue.Equals("true", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (stringValue.Equals("false", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// Sorting by key makes the position-by-position comparison in HasXmAppConfigChanged
        /// independent of dictionary order.
        /// </summary>
        private List<KeyValuePair<string, string>> GetXmConfigValues(Dictionary<string, string> dictionary)
        {
            return dictionary.Where(d => !string.IsNullOrEmpty(d.Key) && d.Key.StartsWith("xm_", System.StringComparison.OrdinalIgnoreCase)).OrderBy(s => s.Key).ToList();
        }

        /// <summary>
        /// After the count check, only values are compared, pairwise by position, and keys are not
        /// compared. For example, previous [a:1, b:2] and new [a:1, b:3] differ at index 1. With
        /// nothing saved, an empty new list matches the empty previous list, while any non-empty
        /// one differs by count.
        /// </summary>
        private bool HasXmAppConfigChanged(List<KeyValuePair<string, string>> settings)
        {
            if (PreviousSettings == null)
            {
                return true;
            }

            if (settings.Count != PreviousSettings.Count)
            {
                return true;
            }

            for (var i = 0; i < settings.Count; i++)
            {
                if (settings.ElementAt(i).Value != PreviousSettings[i].Value)
                {
                    return true;
                }
            }

            return false;
        }

        private void SwitchOffAutoLogin()
        {
            _settings.AutologinEnabled.Value = false;
        }

        private void SwitchOffFingerprintLogin()
        {
            _settings.FingerprintLoginEnabled.Value = false;
        }
    }
}
