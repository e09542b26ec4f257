/*
 * Converts one legacy login, kept as flat key-value settings plus an optional owner row in the
 * offline metadata database, into a new session record keyed by a freshly generated session id.
 * MigrateAsync first runs the login step: it picks credentials from the biometric section, else
 * from the login section (possibly swapped for the offline owner), resolves an endpoint,
 * authenticates (prompting for a password if needed) and stores endpoint, authentication and
 * security data. Settings are renamed through the static SettingMigrations table, and data and
 * cache files are moved into per-session folders, but only when the login step left a session id.
 * The login step sets _sessionId, _oldSettingPrefix and _newSettingPrefix, and the later steps
 * read them, so this call order is required.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.DSL.ViewModel.Service.SecureCredentialsStorage;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;

namespace DorvaLin.CrossApp.Core.Session.Storage
{
    /// <summary>
    /// Holds per-run state in three string fields, so a second MigrateAsync on the same instance
    /// generates a new session id and overwrites them.
    /// </summary>
    internal class SessionMigrator : ISessionMigrator
    {
        private readonly IValueStorage _valueStorage;
        private readonly ISecureStorage _secureStorage;
        private readonly ISecureCredentialsStorageService _secureCredentialsStorageService;
        private readonly IStorageProvider _storageProvider;
        private readonly IDatabaseConnectionFactory _sqliteConnectionFactory;
        private readonly ISessionEndpointResolver _sessionEndpointResolver;
        private readonly ISessionAuthenticatorFactory _sessionAuthenticatorFactory;
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IWindowManager _windowManager;
        private readonly IAppSpecificStrings _appSpecificStrings;

        /// <summary>
        /// Set by MigrateLoginAsync and null when no usable login was found or authentication
        /// produced nothing; MigrateAsync uses this to decide whether settings and files are
        /// touched, and every session key and folder name is built from it.
        /// </summary>
        private string _sessionId;
        /// <summary>
        /// Lower-cased host + tenant + username + "_", e.g. Host "Srv", Tenant "", Username "Admin"
        /// gives "srvadmin_"; non-global legacy setting keys start with it.
        /// </summary>
        private string _oldSettingPrefix;
        /// <summary>
        /// Form "Session_&lt;id&gt;_Settings_"; non-global new setting keys are written under it.
        /// </summary>
        private string _newSettingPrefix;

        private static readonly ILogger Logger = LogManager.Get<SessionMigrator>();
        /// <summary>
        /// Each entry either copies a typed value from an old key to a new key and then deletes the
        /// old key, or only deletes the old key. OldKeyIsGlobal means the old key carries no user
        /// prefix; NewKeyIsGlobal means the new key is stored without the session prefix. Names of
        /// non-global entries also act as suffixes in RemoveNonMigratedSessionSettings.
        /// </summary>
        private static readonly ISettingMigration[] SettingMigrations =
        {
            new BoolSettingMigration("offline", "OfflineEnabled"),
            new BoolSettingMigration("dossierOfflineSync", "DossierOfflineSyncEnabled"),
            new StringSettingMigration("dossierOfflineSyncTypes", "DossierOfflineSyncTypes"),
            new BoolSettingMigration("mobilesync", "AllowSyncViaMobileNetwork"),
            new DeleteSettingMigration("autologin"),
            new DeleteSettingMigration("offlineowneruser") { OldKeyIsGlobal = true },
            new StringSettingMigration("objecttypesoncockpit", "MobileCockpitSections") { OldKeyIsGlobal = true },
            new StringSettingMigration("startapp", "StartInApp") { OldKeyIsGlobal = true },
            new BoolSettingMigration("autoCreatePhoneCall", "AutoCreatePhoneCalls"),
            new StringSettingMigration("calendarRecordTypeFilter", "CalendarObjectTypes"),
            new DeleteSettingMigration("fingerprint") { OldKeyIsGlobal = true },
            new EnumSettingMigration("imageQualityValue", "ImageUploadQuality"),
            new EnumSettingMigration("opportunityPositionCreation", "OpportunityPositionCreationOptions"),
            new StringSettingMigration("addressImportGuid", "AddressImportGuid"),
            new BoolSettingMigration("followDeviceLanguage", "FollowDeviceLanguage"),
            new StringSettingMigration("languageOverride", "LanguageOverride"),
            new StringSettingMigration("UiCulture", "Language"),
            new LongSettingMigration("TriggerSync_LastSyncedTimestamp", "LastSyncTimestamp") { OldKeyIsGlobal = true },
            new StringSettingMigration("SyncOperationSummary", "SyncSummary") { OldKeyIsGlobal = true },
            new DeleteSettingMigration("pathtoimportfile") { OldKeyIsGlobal = true },
            new DeleteSettingMigration("FileImportParameters") { OldKeyIsGlobal = true },
            new DeleteSettingMigration("FileOpeningError") { OldKeyIsGlobal = true },
            new BoolSettingMigration("UseSyncFrameworkStorage", "SyncFrameworkEnabled") { OldKeyIsGlobal = true },
            new DeleteSettingMigration("FingerprintGoingIntoBackgroundTimestamp") { OldKeyIsGlobal = true },
            new DeleteSettingMigration("MetadataCachingEnabled"),
            new StringSettingMigration("LastAddressImportInfo", "LastAddressImportSummary") { OldKeyIsGlobal = true },
            new EnumSettingMigration("CompanyDossierType", "CompanyDossierType"),
            new EnumSettingMigration("ContactPersonDossierType", "ContactPersonDossierType"),
            new StringSettingMigration("LastDesktopShortcutConfigurationTag", "DesktopShortcutsEtag")
            { OldKeyIsGlobal = true, NewKeyIsGlobal = true },
            new StringSettingMigration("RenderedWatchContentEtag", "WatchContentAppsEtag")
            { OldKeyIsGlobal = true, NewKeyIsGlobal = true },
            new LongSettingMigration("CallerIdentificationInfoUpdatedTimestamp", "CallerIdContentTimestamp")
            { OldKeyIsGlobal = true, NewKeyIsGlobal = true },
            new StringSettingMigration("CustomHtmlEditorEtag", "CustomHtmlEditorEtag") { OldKeyIsGlobal = true },
            new BoolSettingMigration("CrashReporting_AlwaysSendCrashReportSetting", "AutoSendCrashReports")
            { OldKeyIsGlobal = true, NewKeyIsGlobal = true },
            new StringSettingMigration("CrashReporting_ApprovedCrashReports", "ApprovedCrashReports")
            { OldKeyIsGlobal = true, NewKeyIsGlobal = true }
        };

        /// <summary>
        /// Only stores the dependencies; nothing is checked or called here.
        /// </summary>
        public SessionMigrator(IValueStorage valueStorage,
            ISecureStorage secureStorage,
            ISecureCredentialsStorageService secureCredentialsStorageService,
            IStorageProvider storageProvider,
            IDatabaseConnectionFactory sqliteConnectionFactory,
            ISessionEndpointResolver sessionEndpointResolver,
            ISessionAuthenticatorFactory sessionAuthenticatorFactory,
            ICrossAppControlFactory crossAppControlFactory,
            ICrossControlFactory crossControlFactory,
            IWindowManager windowManager,
            IAppSpecificStrings appSpecificStrings)
        {
            _valueStorage = valueStorage;
            _secureStorage = secureStorage;
            _secureCredentialsStorageService = secureCredentialsStorageService;
            _storageProvider = storageProvider;
            _sqliteConnectionFactory = sqliteConnectionFactory;
            _sessionEndpointResolver = sessionEndpointResolver;
            _sessionAuthenticatorFactory = sessionAuthenticatorFactory;
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _windowManager = windowManager;
            _appSpecificStrings = appSpecificStrings;
        }

        /// <summary>
        /// If file migration throws, the exception propagates and "Session_List" is not written,
        /// because it is stored last.
        /// </summary>
        public async Task MigrateAsync()
        {
            await MigrateLoginAsync();

            if (!string.IsNullOrEmpty(_sessionId))
            {
                MigrateSettings();
                await MigrateFilesAsync();
                _valueStorage.StoreString("Session_List", _sessionId);
            }
        }

        private async Task MigrateLoginAsync()
        {
            // Read first because GetLoginDataAsync may replace the login-section credentials with
            // this owner, and the comparison below depends on it.
            SessionMigratedLoginData offlineOwner = await GetOfflineLoginDataAsync();

            (SessionMigratedLoginData loginData, SessionSecurityType? sessionSecurityType) = await GetLoginDataAsync(offlineOwner);

            // GetLoginDataAsync returns both values null together, so either check alone would
            // suffice; nothing has been written yet at this point.
            if (loginData == null || sessionSecurityType == null)
            {
                Logger.Info("No session parameters found from last login, aborting migration.");
                return;
            }

            // The owner can still differ here in the biometric and autologin cases; in the
            // server-password case the owner has already replaced differing data, so the two match
            // and the databases are kept.
            if (offlineOwner != null && !LoginDataEquals(loginData, offlineOwner))
            {
                Logger.Info("Offline owner does not match migrated login, deleting offline database.");
                await DeleteOfflineDatabaseAsync();
            }

            // Generated before authentication because AuthenticateWithPasswordInputAsync sets a
            // session option under this id.
            _sessionId = AppSessionUtils.GenerateSessionId();

            ISessionEndpoint sessionEndpoint = await MigrateEndpointAsync(loginData);

            ISessionAuthentication sessionAuthentication = await MigrateAuthenticationAsync(sessionEndpoint, loginData);

            // A null authentication means the user cancelled the password page or no authenticator
            // exists. Nothing is stored then, and _sessionId is cleared, so MigrateAsync leaves
            // settings and files untouched.
            if (sessionAuthentication != null)
            {
                ISessionSecurity sessionSecurity = MigrateSecurity(sessionSecurityType.Value);

                // Tenant is never null here (both readers default it to empty), so the empty check
                // only chooses whether it is part of the prefix.
                _oldSettingPrefix = (string.IsNullOrEmpty(loginData.Tenant) ?
                    loginData.Host + loginData.Username + "_" :
                    loginData.Host + loginData.Tenant + loginData.Username + "_").ToLowerInvariant();
                _newSettingPrefix = "Session_" + _sessionId + "_Settings_";

                // Order matters: MigrateLegacySessionKeys reads Login_ keys that
                // DeleteLegacySessionKeys removes, and both need _sessionId, which is stored
                // first.
                await StoreSessionAsync(sessionEndpoint, sessionAuthentication, sessionSecurity);
                MigrateLegacySessionKeys();
                DeleteLegacySessionKeys();

                Logger.Info("Session parameters migrated successfully.");
            }
            else
            {
                _sessionId = null;
            }
        }

        /// <summary>
        /// Priority: a complete Fingerprint section wins with biometric security; otherwise the
        /// Login section is used, with no security when autologin is on and a password is known,
        /// else server-password security.
        /// </summary>
        private async Task<(SessionMigratedLoginData, SessionSecurityType?)> GetLoginDataAsync(SessionMigratedLoginData offlineOwner)
        {
            (bool biometrics, SessionMigratedLoginData biometricsLoginData) = await GetLoginDataFromSettingSectionAsync("Fingerprint");

            if (biometrics)
            {
                return (biometricsLoginData, (SessionSecurityType?)SessionSecurityType.Biometrics);
            }

            (bool legacy, SessionMigratedLoginData legacyLoginData) = await GetLoginDataFromSettingSectionAsync("Login");

            if (!legacy)
            {
                return (null, null);
            }

            // Password is non-null only when it was found in the section or in the legacy secure
            // store.
            if (_valueStorage.TryGetBool("Login_AutologinEnabled", out bool autologinEnabled) && autologinEnabled && legacyLoginData.Password != null)
            {
                return (legacyLoginData, SessionSecurityType.None);
            }

            if (offlineOwner == null)
            {
                return (legacyLoginData, SessionSecurityType.ServerPassword);
            }

            // The owner carries neither password nor Ssl, so after this swap the password is null
            // and the user will be prompted; Ssl is only taken over when host and port match,
            // otherwise it stays null.
            if (!LoginDataEquals(legacyLoginData, offlineOwner))
            {
                if (string.Equals(legacyLoginData.Host, offlineOwner.Host, StringComparison.OrdinalIgnoreCase) &&
                    legacyLoginData.Port == offlineOwner.Port)
                {
                    offlineOwner.Ssl = legacyLoginData.Ssl;
                }

                Logger.Info("Offline owner differs from login settings, migrating offline owner.");
                legacyLoginData = offlineOwner;
            }

            return (legacyLoginData, SessionSecurityType.ServerPassword);
        }

        /// <summary>
        /// Ignores Ssl and Password; host, tenant and username compare case-insensitively, port
        /// exactly.
        /// </summary>
        private bool LoginDataEquals(SessionMigratedLoginData left, SessionMigratedLoginData right)
        {
            return string.Equals(left.Host, right.Host, StringComparison.OrdinalIgnoreCase) &&
                   left.Port == right.Port &&
                   string.Equals(left.Tenant, right.Tenant, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(left.Username, right.Username, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns (false, null) when host is empty, port is 0 or username is empty; otherwise Ssl
        /// defaults to false and Tenant to empty, so section data always has an Ssl value.
        /// </summary>
        private async Task<(bool, SessionMigratedLoginData)> GetLoginDataFromSettingSectionAsync(string sectionPrefix)
        {
            var result = new SessionMigratedLoginData();

            if (!_valueStorage.TryGetString(sectionPrefix + "_Host", out result.Host) || string.IsNullOrEmpty(result.Host))
            {
                // Missing host, migration not necessary
                return (false, null);
            }

            // A stored port of 0 is treated the same as a missing one.
            if (!_valueStorage.TryGetInt(sectionPrefix + "_Port", out result.Port) || result.Port == 0)
            {
                Logger.Info("Migration from section " + sectionPrefix + " aborted: Empty port.");
                return (false, null);
            }

            if (!_valueStorage.TryGetBool(sectionPrefix + "_Ssl", out bool ssl))
            {
                ssl = false;
            }
            result.Ssl = ssl;

            if (!_valueStorage.TryGetString(sectionPrefix + "_Tenant", out result.Tenant))
            {
                result.Tenant = string.Empty;
            }

            if (!_valueStorage.TryGetString(sectionPrefix + "_UserName", out result.Username) || string.IsNullOrEmpty(result.Username))
            {
                Logger.Info("Migration from section " + sectionPrefix + " aborted: Empty username.");
                return (false, null);
            }

            Logger.Info("Session parameters found in section " + sectionPrefix + ": " +
                        $"{result.Host}:{result.Port} (SSL {result.Ssl}) {result.Tenant}/{result.Username}");

            // The two sections spell the password key differently, so "Fingerprint_Password" and
            // "Login_PassWord" are read.
            string oldPasswordKey = sectionPrefix.Equals("Fingerprint") ? "Password" : "PassWord";

            // The marker value "Not_Saved_In_Settings" counts as no password and falls through to
            // the secure store.
            if (_valueStorage.TryGetString(sectionPrefix + "_" + oldPasswordKey, out string password) &&
                !password.Equals("Not_Saved_In_Settings"))
            {
                result.Password = password;

                Logger.Info("Password found in section " + sectionPrefix + ".");
            }
            else
            {
                // If we have no password at this point, we'll need to ask for it
                // However, we'll try it from the legacy secure store first
                string key = string.Format("{0}_{1}{2}{3}", sectionPrefix, result.Username, result.Host, result.Port);
                // May stay null, in which case CreateAuthenticationAsync goes straight to the
                // password page.
                result.Password = await _secureCredentialsStorageService.GetValueAsync(key);

                if (result.Password != null)
                {
                    Logger.Info("Secure password found in section " + sectionPrefix + ".");

                    // Deleted once read, so a later run will not find it here again.
                    await _secureCredentialsStorageService.DeleteValueAsync(key);
                }
            }

            return (true, result);
        }

        /// <summary>
        /// Returns the first SerializedCredentials row of database/database.db as login data, or
        /// null when the file or row is missing, the row lacks host, port or username, or anything
        /// throws.
        /// </summary>
        private async Task<SessionMigratedLoginData> GetOfflineLoginDataAsync()
        {
            try
            {
                ICrossPlatformFile file = _storageProvider.DataFolder.GetSubFolder("database").GetFile("database.db");

                if (!await file.ExistsAsync())
                {
                    Logger.Info("No offline owner found, database not available.");
                    return null;
                }

                IDatabaseConnection connection = _sqliteConnectionFactory.Create(file.Path);

                SerializedCredentials result = null;
                Exception error = null;

                // The inner error is captured so CloseAsync runs before it is rethrown; the outer
                // catch then logs it and null is returned. Returns inside the try also pass
                // through the finally, so the connection is closed on every path.
                try
                {
                    result = await connection.QueryFirstOrDefaultAsync<SerializedCredentials>();

                    if (result == null)
                    {
                        Logger.Info("No offline owner found, no entry available.");
                        return null;
                    }

                    Logger.Info($"Offline owner: {result.Host}:{result.Port} " + result.Tenant + "/" + result.UserName);

                    if (string.IsNullOrEmpty(result.Host) || result.Port == 0 || string.IsNullOrEmpty(result.UserName))
                    {
                        Logger.Info("Offline owner not valid.");
                        return null;
                    }

                    return new SessionMigratedLoginData
                    {
                        Host = result.Host,
                        Port = result.Port,
                        Tenant = result.Tenant ?? string.Empty,
                        Username = result.UserName
                    };
                }
                catch (Exception exc)
                {
                    error = exc;
                }
                finally
                {
                    await connection.CloseAsync();

                    if (error != null)
                    {
                        throw error;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error("Failed resolving offline user.", exc);
            }

            return null;
        }

        private async Task<ISessionEndpoint> MigrateEndpointAsync(SessionMigratedLoginData loginData)
        {
            string ssl = loginData.Ssl.HasValue ? (loginData.Ssl.Value ? "https://" : "http://") : string.Empty;
            string hostString = $"{ssl}{loginData.Host}:{loginData.Port}";
            return await _sessionEndpointResolver.ResolveAsync(hostString, true);
        }

        /// <summary>
        /// Returns null when no basic authenticator exists or when anything in authentication
        /// throws, including from the password page; the caller then clears the session id.
        /// </summary>
        private async Task<ISessionAuthentication> MigrateAuthenticationAsync(ISessionEndpoint sessionEndpoint, SessionMigratedLoginData loginData)
        {
            ISessionAuthenticator sessionAuthenticator = await _sessionAuthenticatorFactory.CreateAsync(sessionEndpoint, SessionAuthenticationType.Basic);

            if (sessionAuthenticator == null)
            {
                Logger.Info("No basic authenticator found, aborting migration.");
                return null;
            }

            try
            {
                return await CreateAuthenticationAsync(sessionAuthenticator, loginData);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to create authentication", e);
            }

            return null;
        }

        private async Task<ISessionAuthentication> CreateAuthenticationAsync(ISessionAuthenticator authenticator,
            SessionMigratedLoginData loginData)
        {
            // A stored password is tried first; only SessionAuthenticationException falls back to
            // the prompt, other exceptions reach the catch in MigrateAuthenticationAsync.
            if (loginData.Password != null)
            {
                try
                {
                    return await authenticator.AuthenticateAsync(new BasicSessionAuthenticationData(loginData.Tenant,
                        loginData.Username,
                        loginData.Password));
                }
                catch (SessionAuthenticationException)
                {
                    Logger.Error("Stored authentication invalid, requesting password from user.");
                }
            }

            return await AuthenticateWithPasswordInputAsync(authenticator, loginData);
        }

        private async Task<ISessionAuthentication> AuthenticateWithPasswordInputAsync(ISessionAuthenticator authenticator,
            SessionMigratedLoginData loginData)
        {
            // The message always shows the server and adds tenant and username lines only when
            // they are non-empty.
            string message = Strings.PasswordRequiredPageMessageText + "\n\n" + Strings.ServerLabel + ": " + loginData.Host;
            if (!string.IsNullOrEmpty(loginData.Tenant))
            {
                message += "\n" + _appSpecificStrings.DatabaseTenantLabel + ": " + loginData.Tenant;
            }
            if (!string.IsNullOrEmpty(loginData.Username))
            {
                message += "\n" + Strings.UsernameLabel + ": " + loginData.Username;
            }

            PasswordInputPage passwordInputPage = new PasswordInputPage(
                _crossAppControlFactory, _crossControlFactory,
                Strings.PasswordRequiredPageTitle, message)
                .WithValidation(async enteredPassword =>
                {
                    try
                    {
                        await authenticator.AuthenticateAsync(
                            new BasicSessionAuthenticationData(loginData.Tenant, loginData.Username, enteredPassword));
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });

            (string password, PasswordInputPage.PasswordInputPageResult result) =
                await _windowManager.ShowModalPageAsync(passwordInputPage);

            // Any result other than Success yields null, which leads MigrateLoginAsync to clear
            // the session id.
            if (result != PasswordInputPage.PasswordInputPageResult.Success)
            {
                return null;
            }

            // The accepted password is authenticated a second time here because the validation
            // callback's authentication result is discarded.
            AppSession.SetSessionOption(_sessionId, AppSessionOptions.SkipNextVerification);
            return await authenticator.AuthenticateAsync(new BasicSessionAuthenticationData(loginData.Tenant,
                loginData.Username,
                password));
        }

        /// <summary>
        /// SessionSecurityType.None and any other value fall to the default and get no session
        /// security.
        /// </summary>
        private ISessionSecurity MigrateSecurity(SessionSecurityType sessionSecurityType)
        {
            switch (sessionSecurityType)
            {
                case SessionSecurityType.ServerPassword:
                    return new ServerPasswordSessionSecurity();
                case SessionSecurityType.Biometrics:
                    return new BiometricsSessionSecurity();
                default:
                    return new NoSessionSecurity();
            }
        }

        /// <summary>
        /// Type names go to plain value storage while the serialized authentication and security
        /// parameters go to secure storage.
        /// </summary>
        private async Task StoreSessionAsync(ISessionEndpoint endpoint,
            ISessionAuthentication authentication,
            ISessionSecurity security)
        {
            _valueStorage.StoreBool($"Session_{_sessionId}_Migrated", true);

            _valueStorage.StoreString($"Session_{_sessionId}_Endpoint", endpoint.Serialize().Assemble());

            _valueStorage.StoreString($"Session_{_sessionId}_AuthType", authentication.Type.ToStringValue());
            await _secureStorage.StoreStringAsync($"Session_{_sessionId}_AuthParams",
                authentication.Serialize().Assemble());

            _valueStorage.StoreString($"Session_{_sessionId}_SecurityType", security.Type.ToStringValue());
            await _secureStorage.StoreStringAsync($"Session_{_sessionId}_SecurityParams",
                security.Serialize().Assemble());
        }

        private void MigrateLegacySessionKeys()
        {
            // Copied to a global key, not a session key.
            if (_valueStorage.TryGetString("Login_Locale", out string uiCulture))
            {
                _valueStorage.StoreString("LastUsedLanguage", uiCulture);
            }

            if (_valueStorage.TryGetString("Login_ServerVersion", out string serverVersion))
            {
                try
                {
                    JObject jsonServerVersion = JObject.Parse(serverVersion);
                    string migratedServerVersion = $"{jsonServerVersion["Major"]}.{jsonServerVersion["Minor"]}." +
                                                   $"{jsonServerVersion["Build"]}.{jsonServerVersion["Revision"]}";
                    _valueStorage.StoreString($"Session_{_sessionId}_ServerVersion", migratedServerVersion);
                }
                catch (Exception e)
                {
                    Logger.Error("Failed migrating server version.", e);
                }
            }

            if (_valueStorage.TryGetInt("Login_MajorServerVersion", out int majorServerVersion))
            {
                _valueStorage.StoreInt($"Session_{_sessionId}_MajorServerVersion", majorServerVersion);
            }
        }

        private void DeleteLegacySessionKeys()
        {
            // Keys is copied to an array first, and every Login_ and Fingerprint_ key is removed,
            // including passwords and any key not carried over above.
            var keysToDelete = _valueStorage.Keys.ToArray().Where(key =>
                key.StartsWith("Login_", StringComparison.Ordinal) ||
                key.StartsWith("Fingerprint_", StringComparison.Ordinal));

            _valueStorage.Delete(keysToDelete);
        }

        /// <summary>
        /// Needs both prefixes set by MigrateLoginAsync; MigrateAsync only calls it after a
        /// successful login step.
        /// </summary>
        private void MigrateSettings()
        {
            foreach (ISettingMigration settingMigration in SettingMigrations)
            {
                settingMigration.Migrate(_valueStorage, _oldSettingPrefix, _newSettingPrefix);
            }

            RemoveNonMigratedSessionSettings();
        }

        /// <summary>
        /// Catches per-user legacy settings the table did not move, such as those of other users
        /// whose prefix differs from _oldSettingPrefix or values that failed to copy. Any key not
        /// starting with "Session_" that ends with a non-global OldName is deleted, e.g.
        /// "otherhostbob_offline" ends with "offline"; global old names are excluded and new keys
        /// are protected by the "Session_" check.
        /// </summary>
        private void RemoveNonMigratedSessionSettings()
        {
            string[] keys = _valueStorage.Keys.ToArray();
            string[] suffixesToRemove = SettingMigrations
                .Where(migration => !migration.OldKeyIsGlobal)
                .Select(migration => migration.OldName)
                .ToArray();

            var keysToDelete = keys.Where(key =>
                !key.StartsWith("Session_", StringComparison.Ordinal) &&
                suffixesToRemove.Any(suffix => key.EndsWith(suffix, StringComparison.Ordinal)));

            _valueStorage.Delete(keysToDelete);
        }

        private async Task MigrateFilesAsync()
        {
            await MigrateDataFilesAsync();
            await MigrateCacheFilesAsync();
        }

        /// <summary>
        /// Rebuilds the data folder layout under Sessions/&lt;id&gt;. The data-level WebContent
        /// folder is deleted and recreated empty before ReportViewer moves into it, and offline
        /// files, databases, metadata and customizations move into the session folder.
        /// </summary>
        private async Task MigrateDataFilesAsync()
        {
            ICrossPlatformFolder dataFolder = _storageProvider.DataFolder;
            ICrossPlatformFolder sessionFolder = dataFolder.GetSubFolder("Sessions", _sessionId);
            await sessionFolder.EnsureExistsAsync();

            await DeleteFolderAsync(dataFolder, "WebContent");
            ICrossPlatformFolder oldWebContentFolder = await CreateFolderAsync(dataFolder, "WebContent");

            await MigrateFolderAsync(dataFolder, "ReportViewer", oldWebContentFolder, "ReportViewer");
            await DeleteFolderAsync(dataFolder, "trusted_certificates");

            // MigrateFolderAsync returns the target even when nothing moved, so the next line
            // creates it if needed before subfolders are added.
            ICrossPlatformFolder newOfflineFolder = await MigrateFolderAsync(dataFolder, "OfflineFiles", sessionFolder, "Offline");
            await newOfflineFolder.EnsureExistsAsync();

            ICrossPlatformFolder databaseFolder = await CreateFolderAsync(newOfflineFolder, "Database");

            // The opensync database and its journal, shm and wal companions move together, so a
            // partly written database keeps its side files.
            await MigrateFileAsync(dataFolder, "opensync.db", databaseFolder);
            await MigrateFileAsync(dataFolder, "opensync.db-journal", databaseFolder);
            await MigrateFileAsync(dataFolder, "opensync.db-shm", databaseFolder);
            await MigrateFileAsync(dataFolder, "opensync.db-wal", databaseFolder);

            ICrossPlatformFolder resourcesFolder = await CreateFolderAsync(newOfflineFolder, "Resources");
            await MigrateFolderAsync(newOfflineFolder, "AppIons", resourcesFolder, "AppIcons");

            ICrossPlatformFolder newMetadataFolder = await CreateFolderAsync(sessionFolder, "Metadata");
            // The metadata database folder moves here, after GetOfflineLoginDataAsync has already
            // closed its connection to database.db.
            await MigrateFolderAsync(dataFolder, "database", newMetadataFolder, "Database");
            await MigrateFolderAsync(dataFolder, "CustomLogin", sessionFolder, "Customizations");

            // Fetched after the move, so it refers to the new Customizations folder whether or not
            // CustomLogin existed.
            ICrossPlatformFolder newCustomizationsFolder = sessionFolder.GetSubFolder("Customizations");

            await MigrateFolderAsync(newCustomizationsFolder, "logoImage", newCustomizationsFolder, "Logo");
            await DeleteFolderAsync(newCustomizationsFolder, "heroImages");

            await MigrateFolderAsync(dataFolder, "DocumentCheckout", sessionFolder, "DocumentCheckout");
            // Goes to the session's own WebContent, separate from the data-level WebContent
            // recreated above.
            await MigrateFolderAsync(dataFolder, "WebPackages", sessionFolder, "WebContent");
        }

        /// <summary>
        /// Same move rule as for data files, applied to the two cache folders under
        /// Sessions/&lt;id&gt; in the cache root.
        /// </summary>
        private async Task MigrateCacheFilesAsync()
        {
            ICrossPlatformFolder cacheFolder = _storageProvider.CacheFolder;
            ICrossPlatformFolder sessionFolder = cacheFolder.GetSubFolder("Sessions", _sessionId);
            await sessionFolder.EnsureExistsAsync();

            await MigrateFolderAsync(cacheFolder, "ImageCache", sessionFolder, "ImageCache");
            await MigrateFolderAsync(cacheFolder, "DocumentCache", sessionFolder, "DocumentCache");
        }

        private async Task<ICrossPlatformFolder> CreateFolderAsync(ICrossPlatformFolder parentFolder, string folderName)
        {
            ICrossPlatformFolder newFolder = parentFolder.GetSubFolder(folderName);
            await newFolder.EnsureExistsAsync();
            return newFolder;
        }

        /// <summary>
        /// Moves only when the source exists and the target does not, so an existing target is
        /// never overwritten and a repeat run does nothing; if both exist the old folder stays in
        /// place.
        /// </summary>
        private async Task<ICrossPlatformFolder> MigrateFolderAsync(ICrossPlatformFolder oldParentFolder, string oldFolderName,
            ICrossPlatformFolder newParentFolder, string newFolderName)
        {
            ICrossPlatformFolder oldFolder = oldParentFolder.GetSubFolder(oldFolderName);
            ICrossPlatformFolder newFolder = newParentFolder.GetSubFolder(newFolderName);

            if (await oldFolder.ExistsAsync() && !await newFolder.ExistsAsync())
            {
                await oldFolder.MoveToAsync(newFolder);
            }

            return newFolder;
        }

        /// <summary>
        /// Same rule as MigrateFolderAsync: the file keeps its name and is only moved when the
        /// target is absent.
        /// </summary>
        private async Task MigrateFileAsync(ICrossPlatformFolder oldFolder, string filename, ICrossPlatformFolder newFolder)
        {
            ICrossPlatformFile oldFile = oldFolder.GetFile(filename);
            ICrossPlatformFile newFile = newFolder.GetFile(filename);

            if (await oldFile.ExistsAsync() && !await newFile.ExistsAsync())
            {
                await oldFile.MoveToAsync(newFile);
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so DeleteOfflineDatabaseAsync continues with the
        /// remaining files.
        /// </summary>
        private async Task DeleteFileAsync(ICrossPlatformFile file)
        {
            try
            {
                if (await file.ExistsAsync())
                {
                    await file.DeleteAsync();
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed deleting file", e);
            }
        }

        /// <summary>
        /// Calls DeleteAsync without an existence check; any exception is logged and swallowed.
        /// </summary>
        private async Task DeleteFolderAsync(ICrossPlatformFolder parentFolder, string folderName)
        {
            try
            {
                ICrossPlatformFolder folder = parentFolder.GetSubFolder(folderName);

                await folder.DeleteAsync();
            }
            catch (Exception e)
            {
                Logger.Info($"Failed deleting folder {folderName}", e);
            }
        }

        /// <summary>
        /// Removes the metadata database and the opensync database, each with its journal, shm and
        /// wal files, from their old locations before any files are moved.
        /// </summary>
        private async Task DeleteOfflineDatabaseAsync()
        {
            ICrossPlatformFolder dataFolder = _storageProvider.DataFolder;
            ICrossPlatformFolder databaseFolder = dataFolder.GetSubFolder("database");

            await DeleteFileAsync(databaseFolder.GetFile("database.db"));
            await DeleteFileAsync(databaseFolder.GetFile("database.db-journal"));
            await DeleteFileAsync(databaseFolder.GetFile("database.db-shm"));
            await DeleteFileAsync(databaseFolder.GetFile("database.db-wal"));

            await DeleteFileAsync(dataFolder.GetFile("opensync.db"));
            await DeleteFileAsync(dataFolder.GetFile("opensync.db-journal"));
            await DeleteFileAsync(dataFolder.GetFile("opensync.db-shm"));
            await DeleteFileAsync(dataFolder.GetFile("opensync.db-wal"));
        }

        /// <summary>
        /// OldName and OldKeyIsGlobal are also read by RemoveNonMigratedSessionSettings to find
        /// leftover per-user keys.
        /// </summary>
        private interface ISettingMigration
        {
            string OldName { get; }

            bool OldKeyIsGlobal { get; }

            void Migrate(IValueStorage valueStorage, string oldSessionPrefix, string newSessionPrefix);
        }

        /// <summary>
        /// Mutable fields so the readers can fill them through out parameters. Ssl is nullable
        /// because offline-owner data leaves it unset.
        /// </summary>
        private class SessionMigratedLoginData
        {
            public string Host;
            public int Port;
            public bool? Ssl;
            public string Tenant;
            public string Username;
            public string Password;
        }

        private abstract class SettingCopyMigrationBase : ISettingMigration
        {
            private readonly string _newName;

            public string OldName { get; }

            public bool OldKeyIsGlobal { get; set; }

            public bool NewKeyIsGlobal { get; set; }

            protected SettingCopyMigrationBase(string oldName, string newName)
            {
                OldName = oldName;
                _newName = newName;
            }

            /// <summary>
            /// Example: "offline" with old prefix "srvadmin_" is read from "srvadmin_offline" and
            /// written to "Session_&lt;id&gt;_Settings_OfflineEnabled". The old key is deleted only
            /// when Copy succeeds; a missing or unreadable value stays and may later be removed by
            /// RemoveNonMigratedSessionSettings.
            /// </summary>
            public virtual void Migrate(IValueStorage valueStorage, string oldSessionPrefix, string newSessionPrefix)
            {
                string oldKey = ComposeKey(OldName, OldKeyIsGlobal, oldSessionPrefix);
                string newKey = ComposeKey(_newName, NewKeyIsGlobal, newSessionPrefix);

                if (Copy(valueStorage, oldKey, newKey))
                {
                    valueStorage.Delete(oldKey);
                }
            }

            protected abstract bool Copy(IValueStorage valueStorage, string oldKey, string newKey);

            private string ComposeKey(string name, bool isGlobal, string sessionPrefix)
            {
                // Global names are used unchanged; other names get the prefix prepended.
                return isGlobal ? name : sessionPrefix + name;
            }
        }

        private class BoolSettingMigration : SettingCopyMigrationBase
        {
            public BoolSettingMigration(string oldName, string newName)
                : base(oldName, newName)
            {
            }

            protected override bool Copy(IValueStorage valueStorage, string oldKey, string newKey)
            {
                if (!valueStorage.TryGetBool(oldKey, out bool value))
                {
                    return false;
                }

                valueStorage.StoreBool(newKey, value);
                return true;
            }
        }

        private class StringSettingMigration : SettingCopyMigrationBase
        {
            public StringSettingMigration(string oldName, string newName)
                : base(oldName, newName)
            {
            }

            protected override bool Copy(IValueStorage valueStorage, string oldKey, string newKey)
            {
                if (!valueStorage.TryGetString(oldKey, out string value))
                {
                    return false;
                }

                valueStorage.StoreString(newKey, value);
                return true;
            }
        }

        private class LongSettingMigration : SettingCopyMigrationBase
        {
            public LongSettingMigration(string oldName, string newName)
                : base(oldName, newName)
            {
            }

            protected override bool Copy(IValueStorage valueStorage, string oldKey, string newKey)
            {
                if (!valueStorage.TryGetLong(oldKey, out long value))
                {
                    return false;
                }

                valueStorage.StoreLong(newKey, value);
                return true;
            }
        }

        private class EnumSettingMigration : SettingCopyMigrationBase
        {
            public EnumSettingMigration(string oldName, string newName)
                : base(oldName, newName)
            {
            }

            protected override bool Copy(IValueStorage valueStorage, string oldKey, string newKey)
            {
                // Enum values are stored as strings; a non-numeric string returns false, so
                // nothing is written and the old key is kept.
                if (!valueStorage.TryGetString(oldKey, out string oldValue) || !int.TryParse(oldValue, out int value))
                {
                    return false;
                }

                valueStorage.StoreInt(newKey, value);
                return true;
            }
        }

        private class DeleteSettingMigration : ISettingMigration
        {
            public string OldName { get; }

            public bool OldKeyIsGlobal { get; set; }

            public DeleteSettingMigration(string oldName)
            {
                OldName = oldName;
            }

            /// <summary>
            /// No value is read or copied; the key, prefixed unless global, is simply removed.
            /// </summary>
            public void Migrate(IValueStorage valueStorage, string oldSessionPrefix, string newSessionPrefix)
            {
                valueStorage.Delete(OldKeyIsGlobal ? OldName : oldSessionPrefix + OldName );
            }
        }
    }
}
