/*
 * Persists each app session's configuration: the ordered list of known session ids, a temporary
 * flag, the endpoint, authentication, security and owner parameters, and the values from the last
 * login. Plain values and type tags go to the value storage under keys built from
 * "Session_{id}_..." templates. Authentication and security parameters go to the secure storage,
 * and each has a type tag in the value storage that chooses the concrete class when reading back.
 * Endpoint, authentication and security restores log failures and return null rather than throw.
 * For authentication and security, missing secure parameters give a placeholder of the recorded
 * type. Removing a session's storage deletes its prefixed value keys, then its data and cache
 * folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Base.Setting;
using DorvaLin.CrossApp.Core.Session.Authentication;
using DorvaLin.CrossApp.Core.Session.Authentication.Basic;
using DorvaLin.CrossApp.Core.Session.Authentication.OAuth;
using DorvaLin.CrossApp.Core.Session.Endpoint;
using DorvaLin.CrossApp.Core.Session.Owner;
using DorvaLin.CrossApp.Core.Session.Security;
using DorvaLin.CrossApp.Core.Session.Storage;

namespace DorvaLin.CrossApp.Core.Session
{
    internal class AppSessionParameterStorage : IAppSessionParameterStorage
    {
        private static readonly ILogger Logger = LogManager.Get<AppSessionParameterStorage>();

        /// <summary>
        /// Holds the session list, type tags, endpoint, owner parameters, temporary flags and
        /// last-session values; only the authentication and security parameter strings are kept
        /// elsewhere.
        /// </summary>
        private readonly IValueStorage _valueStorage;
        /// <summary>
        /// Used only for the serialized authentication and security parameters, and always through
        /// its async methods.
        /// </summary>
        private readonly ISecureStorage _secureStorage;
        /// <summary>
        /// This and the storage provider are used only to build SessionStorage instances in
        /// GetStorage.
        /// </summary>
        private readonly ISettingStorageProvider _settingStorageProvider;
        private readonly IStorageProvider _storageProvider;

        /// <summary>
        /// ',' based list of session ids.
        /// </summary>
        private const string KEY_SESSIONLIST = "Session_List";

        /// <summary>
        /// Session key + <see cref="ISessionConfiguration.Endpoint"/>
        /// </summary>
        private const string KEY_ENDPOINT = "Session_{0}_Endpoint";

        /// <summary>
        /// Session key + <see cref="ISessionConfiguration.Authentication"/> type
        /// </summary>
        private const string KEY_AUTH_TYPE = "Session_{0}_AuthType";

        /// <summary>
        /// Session key + ISessionAuthentication parameters
        /// </summary>
        private const string KEY_AUTH_PARAMS = "Session_{0}_AuthParams";

        /// <summary>
        /// Session key + <see cref="ISessionConfiguration.Security"/> type
        /// </summary>
        private const string KEY_SECURITY_TYPE = "Session_{0}_SecurityType";

        /// <summary>
        /// Session key + ISessionSecurity parameters
        /// </summary>
        private const string KEY_SECURITY_PARAMS = "Session_{0}_SecurityParams";

        /// <summary>
        /// Session key + <see cref="ISessionConfiguration.Owner"/> parameters
        /// </summary>
        private const string KEY_SESSION_OWNER_PARAMS = "Session_{0}_Owner";

        /// <summary>
        /// These three keys hold no session id, so each StoreLastSession call overwrites the values
        /// of the previous one.
        /// </summary>
        private const string KEY_LASTSESSION_SERVERADDRESS = "LastSession_ServerAddress";
        private const string KEY_LASTSESSION_TENANT = "LastSession_Tenant";
        private const string KEY_LASTSESSION_USERNAME = "LastSession_Username";

        public AppSessionParameterStorage(
            IValueStorage valueStorage,
            ISecureStorage secureStorage,
            ISettingStorageProvider settingStorageProvider,
            IStorageProvider storageProvider)
        {
            _valueStorage = valueStorage;
            _secureStorage = secureStorage;
            _settingStorageProvider = settingStorageProvider;
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// Reads and splits the stored list on every access; nothing is cached, so repeated reads
        /// see changes made by StoreAvailableSessionId at once.
        /// </summary>
        public IReadOnlyCollection<string> AvailableSessionIds => GetAvailableSessionIds();

        private string[] GetAvailableSessionIds()
        {
            // A missing or empty entry gives an empty array. Otherwise the stored string is split
            // on ',', so an id containing a comma would come back as two entries.
            if (_valueStorage.TryGetString(KEY_SESSIONLIST, out string sessionList) && !string.IsNullOrEmpty(sessionList))
                return sessionList.Split(',');
            return new string[0];
        }

        public void StoreAvailableSessionId(string sessionId)
        {
            // Moves the id to the front, most recent first. Except drops the existing occurrence
            // and any duplicates. Example: stored "b,a,c" and storing "a" gives [b,c], then
            // [a,b,c], saved as "a,b,c".
            var sessions = AvailableSessionIds.Except(new[] {sessionId}).ToList();
            sessions.Insert(0, sessionId);
            _valueStorage.StoreString(KEY_SESSIONLIST, string.Join(",", sessions));
        }

        public void RemoveAvailableSessionIds()
        {
            // Deletes only the list entry; each session's own keys stay until removed one by one.
            _valueStorage.Delete(KEY_SESSIONLIST);
        }

        // ------------------------------------
        // Temporary flag
        public void MarkTemporarySessionId(string sessionId)
        {
            // The key is built inline rather than from a constant, so it must stay identical to
            // the one read in IsTemporarySessionId.
            _valueStorage.StoreBool(string.Format("Session_{0}_Temporary", sessionId), true);
        }

        public bool IsTemporarySessionId(string sessionId)
        {
            // False both when no flag is stored and when it is stored as false.
            return _valueStorage.TryGetBool(string.Format("Session_{0}_Temporary", sessionId), out bool value) && value;
        }

        // ------------------------------------
        // Endpoint
        private string GetEndpointKey(string sessionId)
        {
            return string.Format(KEY_ENDPOINT, sessionId);
        }

        public void StoreEndpoint(string sessionId, ISessionEndpoint sessionEndpoint)
        {
            // Serialize().Assemble() yields the single string that GetEndpoint later parses with
            // ImportAssembledString.
            _valueStorage.StoreString(GetEndpointKey(sessionId), sessionEndpoint.Serialize().Assemble());
        }

        public ISessionEndpoint GetEndpoint(string sessionId)
        {
            try
            {
                // A missing or empty entry returns null without logging. Only a parse or
                // construction failure reaches the catch and is logged.
                if (_valueStorage.TryGetString(GetEndpointKey(sessionId), out var value) && !string.IsNullOrEmpty(value))
                {
                    return new SessionEndpoint(
                        new SerializedSessionParameters.Builder().ImportAssembledString(value).Build());
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to restore session endpoint.", ex);
                return null;
            }

            return null;
        }

        public void RemoveEndpoint(string sessionId)
        {
            _valueStorage.Delete(GetEndpointKey(sessionId));
        }

        // ------------------------------------
        // Authentication
        private string GetAuthTypeKey(string sessionId)
        {
            return string.Format(KEY_AUTH_TYPE, sessionId);
        }

        private string GetAuthParamsKey(string sessionId)
        {
            return string.Format(KEY_AUTH_PARAMS, sessionId);
        }

        public async Task StoreAuthenticationAsync(string sessionId, ISessionAuthentication sessionAuthentication)
        {
            // The type tag is written before the secure parameters. If the secure write fails, the
            // tag is left alone, and GetAuthenticationAsync then returns a placeholder of that
            // type.
            _valueStorage.StoreString(GetAuthTypeKey(sessionId), sessionAuthentication.Type.ToStringValue());
            await _secureStorage.StoreStringAsync(GetAuthParamsKey(sessionId), sessionAuthentication.Serialize().Assemble());
        }

        public async Task<ISessionAuthentication> GetAuthenticationAsync(string sessionId)
        {
            try
            {
                // Parsing ignores case. A missing or unparseable tag skips the whole block and
                // returns null at the end, with no log entry.
                if (_valueStorage.TryGetString(GetAuthTypeKey(sessionId), out var value) && Enum.TryParse(value, true, out SessionAuthenticationType authType))
                {
                    var authParamsKey = GetAuthParamsKey(sessionId);
                    // Missing parameters give a placeholder instead of null, so callers still
                    // learn which authentication type the session used.
                    if (!await _secureStorage.ContainsKeyAsync(authParamsKey))
                    {
                        Logger.Error($"Authentication parameters for type {authType} are missing, creating placeholder.");
                        return CreatePlaceholderAuthentication(authType);
                    }

                    var authData = await _secureStorage.GetStringAsync(authParamsKey);
                    try
                    {
                        // The inner try covers deserializing and building the object; the outer
                        // one covers reading the type tag and the secure storage. Both log the
                        // same message and return null.
                        var sessionParameters = new SerializedSessionParameters.Builder().ImportAssembledString(authData).Build();
                        switch (authType)
                        {
                            case SessionAuthenticationType.Basic:
                                return new BasicSessionAuthentication(sessionParameters);
                            case SessionAuthenticationType.OAuth:
                                return new OAuthSessionAuthentication(sessionParameters);
                            // Reached for any parsed enum value other than Basic or OAuth.
                            default:
                                Logger.Error($"Unknown authentication type {authType}.");
                                return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed to restore session authentication.", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to restore session authentication.", ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Builds an object of the recorded type without stored data. Basic gets empty user name
        /// and password strings, OAuth gets the literals shown and a null third argument, and any
        /// other type gives null.
        /// </summary>
        private ISessionAuthentication CreatePlaceholderAuthentication(SessionAuthenticationType authType)
        {
            switch (authType)
            {
                case SessionAuthenticationType.Basic:
                    return new BasicSessionAuthentication(
                        new BasicSessionAuthenticationData(string.Empty, string.Empty));
                case SessionAuthenticationType.OAuth:
                    return new OAuthSessionAuthentication("Bearer", "expired", null);
                default:
                    return null;
            }
        }

        public async Task RemoveAuthenticationAsync(string sessionId)
        {
            // The plain type tag is deleted before the secure parameters. If the secure delete
            // fails, the parameters remain, but with no tag GetAuthenticationAsync returns null.
            _valueStorage.Delete(GetAuthTypeKey(sessionId));
            await _secureStorage.DeleteAsync(GetAuthParamsKey(sessionId));
        }

        // ------------------------------------
        // Security
        private string GetSecurityTypeKey(string sessionId)
        {
            return string.Format(KEY_SECURITY_TYPE, sessionId);
        }

        private string GetSecurityParamsKey(string sessionId)
        {
            return string.Format(KEY_SECURITY_PARAMS, sessionId);
        }

        public async Task StoreSecurityAsync(string sessionId, ISessionSecurity sessionSecurity)
        {
            // Same order as authentication: the tag goes to the value storage first, then the
            // parameters to the secure storage.
            _valueStorage.StoreString(GetSecurityTypeKey(sessionId), sessionSecurity.Type.ToStringValue());
            await _secureStorage.StoreStringAsync(GetSecurityParamsKey(sessionId), sessionSecurity.Serialize().Assemble());
        }

        public async Task<ISessionSecurity> GetSecurityAsync(string sessionId)
        {
            try
            {
                // Case-insensitive parse. A missing or unknown tag falls through to the final null
                // without logging.
                if (_valueStorage.TryGetString(GetSecurityTypeKey(sessionId), out var securityTypeStr) &&
                    Enum.TryParse(securityTypeStr, true, out SessionSecurityType securityType))
                {
                    var securityParamsKey = GetSecurityParamsKey(sessionId);
                    // Missing parameters give a placeholder of the recorded type, built by
                    // CreatePlaceholderSecurity.
                    if (!await _secureStorage.ContainsKeyAsync(securityParamsKey))
                    {
                        Logger.Error($"Security parameters for type {securityType} are missing, creating placeholder.");
                        return CreatePlaceholderSecurity(securityType);
                    }

                    var authData = await _secureStorage.GetStringAsync(securityParamsKey);

                    try
                    {
                        // Each of the four known types gets its own class built from the same
                        // parsed parameters. Any failure in parsing or construction is logged and
                        // gives null.
                        var sessionParameters = new SerializedSessionParameters.Builder().ImportAssembledString(authData).Build();
                        switch (securityType)
                        {
                            case SessionSecurityType.None:
                                return new NoSessionSecurity(sessionParameters);
                            case SessionSecurityType.ServerPassword:
                                return new ServerPasswordSessionSecurity(sessionParameters);
                            case SessionSecurityType.Pin:
                                return new PinSessionSecurity(sessionParameters);
                            case SessionSecurityType.Biometrics:
                                return new BiometricsSessionSecurity(sessionParameters);
                            default:
                                Logger.Error($"Unknown security type {securityType}.");
                                return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed to restore session security.", ex);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to restore session security.", ex);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Unlike the authentication placeholder, the default branch returns NoSessionSecurity, so
        /// this method never returns null. None and any unlisted type both land there.
        /// </summary>
        private ISessionSecurity CreatePlaceholderSecurity(SessionSecurityType securityType)
        {
            switch (securityType)
            {
                case SessionSecurityType.ServerPassword:
                    return new ServerPasswordSessionSecurity();
                case SessionSecurityType.Pin:
                    // The cast picks the constructor overload that takes a string and passes null
                    // to it.
                    return new PinSessionSecurity((string)null);
                case SessionSecurityType.Biometrics:
                    return new BiometricsSessionSecurity();
                default:
                    return new NoSessionSecurity();
            }
        }

        public async Task RemoveSecurityAsync(string sessionId)
        {
            _valueStorage.Delete(GetSecurityTypeKey(sessionId));
            // Deletes the tag first, then the secure parameters, mirroring
            // RemoveAuthenticationAsync.
            await _secureStorage.DeleteAsync(GetSecurityParamsKey(sessionId));
        }

        // ------------------------------------
        // Storage
        public ISessionStorage GetStorage(string sessionId)
        {
            // Builds a new SessionStorage on every call, scoped by the session id; nothing is
            // cached, so each call returns a separate instance.
            return new SessionStorage(_settingStorageProvider, _storageProvider, sessionId);
        }

        public async Task RemoveStorageAsync(string sessionId)
        {
            var sessionStorage = GetStorage(sessionId);
            // Values are removed before the folders. This step has no catch, so a throw here skips
            // both folder deletions.
            RemoveSessionValues(sessionStorage);

            // Each folder deletion catches and logs its own failure, so a failing data folder
            // still lets the cache folder be deleted.
            await RemoveSessionFolderAsync(sessionStorage.DataFolder);
            await RemoveSessionFolderAsync(sessionStorage.CacheFolder);
        }

        private async Task RemoveSessionFolderAsync(ICrossPlatformFolder folder)
        {
            try
            {
                await folder.DeleteAsync();
            }
            catch (Exception ex)
            {
                Logger.Error("Failed removing session folder " + folder.Path, ex);
            }
        }

        private void RemoveSessionValues(ISessionStorage sessionStorage)
        {
            // Adding "_" keeps the prefix from matching a section that only shares its start. For
            // example, section "S1" gives prefix "S1_", which matches "S1_x" but not "S10_x".
            var sessionKeyPrefix = sessionStorage.ValueStorageSection + "_";
            // The comparison is ordinal and case-sensitive. ToArray gathers the keys before any
            // are deleted, so the Keys collection is not enumerated while it changes.
            var keysToRemove = _valueStorage.Keys.Where(key => key.StartsWith(sessionKeyPrefix, StringComparison.Ordinal)).ToArray();
            _valueStorage.Delete(keysToRemove);
        }

        // ------------------------------------
        // Session owner
        private string GetSessionOwnerParamsKey(string sessionId)
        {
            return string.Format(KEY_SESSION_OWNER_PARAMS, sessionId);
        }

        public SessionOwnerParameters GetOwnerParameters(string sessionId)
        {
            // A missing entry gives SessionOwnerParameters.Empty. A present entry, even an empty
            // one, is parsed with no try, so a malformed value throws to the caller, unlike the
            // endpoint, authentication and security reads.
            if (!_valueStorage.TryGetString(GetSessionOwnerParamsKey(sessionId), out var authData))
            {
                return SessionOwnerParameters.Empty;
            }

            return new SessionOwnerParameters(new SerializedSessionParameters.Builder().ImportAssembledString(authData).Build());
        }

        public void StoreOwnerParameters(string sessionId, SessionOwnerParameters sessionOwner)
        {
            // Written as an assembled string that GetOwnerParameters reads back through the same
            // builder.
            _valueStorage.StoreString(GetSessionOwnerParamsKey(sessionId), sessionOwner.Serialize().Assemble());
        }

        public void RemoveOwnerParameters(string sessionId)
        {
            _valueStorage.Delete(GetSessionOwnerParamsKey(sessionId));
        }

        // ------------------------------------
        // Last session

        /// <summary>
        /// Serves as parameters for the login controller to pre-fill serverAddress, tenant and username values.
        /// </summary>
        public void StoreLastSession(string serverAddress, string tenant, string username)
        {
            // Nulls are stored as empty strings, so LoadLastSession returns an empty string
            // whether a value was never stored or was null.
            _valueStorage.StoreString(KEY_LASTSESSION_SERVERADDRESS, serverAddress ?? string.Empty);
            _valueStorage.StoreString(KEY_LASTSESSION_TENANT, tenant ?? string.Empty);
            _valueStorage.StoreString(KEY_LASTSESSION_USERNAME, username ?? string.Empty);
        }

        public (string ServerAddress, string Tenant, string Username) LoadLastSession()
        {
            // Each value falls back to an empty string on its own, so one missing key leaves the
            // other two values as they are.
            if (!_valueStorage.TryGetString(KEY_LASTSESSION_SERVERADDRESS, out var serverAddress))
            {
                serverAddress = string.Empty;
            }

            if (!_valueStorage.TryGetString(KEY_LASTSESSION_TENANT, out var tenant))
            {
                tenant = string.Empty;
            }

            if (!_valueStorage.TryGetString(KEY_LASTSESSION_USERNAME, out var username))
            {
                username = string.Empty;
            }

            return (serverAddress, tenant, username);
        }
    }
}
