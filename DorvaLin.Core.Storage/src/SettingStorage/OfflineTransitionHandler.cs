/*
 * Switches offline mode on and off and decides whether the metadata cache may be used. Offline
 * ownership is derived from two values: a global owner user and a per-login offline flag. The
 * cache is tied to a session reference made of the login data and the UI language.
 * TryInitializeCache compares that reference with the stored cache owner and sets
 * MetadataCachingEnabled accordingly, and TryInvalidateCache reads that flag back.
 */
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public class OfflineTransitionHandler : IOfflineTransitionHandler
    {
        private static ILogger _logger = LogManager.Get<OfflineTransitionHandler>();

        private readonly ILocalBackend _localBackend;
        private readonly ISettings _settings;
        private readonly IFeatureSet _featureSet;
        private readonly IApplicationStates _applicationStates;
        private readonly ISession _session;
        private readonly IMetadataDatabaseHandler _metadataDatabaseHandler;
        private readonly ISettingStorage _settingStorage;

        public OfflineTransitionHandler(ILocalBackend localBackend,
                                        ISettings settings,
                                        IFeatureSet featureSet,
                                        IApplicationStates applicationStates,
                                        ISession session,
                                        IMetadataDatabaseHandler metadataDatabaseHandler,
                                        ISettingStorage settingStorage)
        {
            _localBackend = localBackend;
            _settings = settings;
            _featureSet = featureSet;
            _applicationStates = applicationStates;
            _session = session;
            _metadataDatabaseHandler = metadataDatabaseHandler;
            _settingStorage = settingStorage;
        }

        /// <summary>
        /// Records the current user as the global owner and sets their own flag before the
        /// databases are initialized, so GetOfflineOwner already reports CurrentUser while
        /// initialization runs.
        /// </summary>
        public async Task EnableOffline()
        {
            _settings.OfflineOwnerUser.Value = (UserObject)_session.CurrentUser;
            _settings.OfflineEnabled.Value = true;
            
            if (_featureSet.UseSyncFramework.IsAvailable)
            {
                _applicationStates.UseSyncFrameworkStorage.Value = true;
            }

            await InitializeDatabases();

            _logger.Info("Offline has been enabled.");
        }

        private async Task InitializeDatabases()
        {
            await _localBackend.InitializeMetadataDatabase();
            await _localBackend.StoreLoginData();
        }

        /// <summary>
        /// Local data is cleared first, then the flag is reset for every user and the owner is
        /// replaced by a null-marked user, so afterwards GetOfflineOwner yields None for any login.
        /// </summary>
        public async Task DisableOffline()
        {
            await ClearLocalStorages();

            _settingStorage.ResetASettingForAllUsers((UserSpecificSetting<bool>)_settings.OfflineEnabled);

            _settings.OfflineOwnerUser.Value = new UserObject() { IsNull = true };
            // Resetting to 0 makes the next sync start with no last-synced time.
            _applicationStates.LastSyncedTimestamp.Value = 0;

            _logger.Info("Offline has been disabled.");
        }

        /// <summary>
        /// Only the owning login may disable offline mode here; for OtherUser or None it only logs.
        /// </summary>
        public async Task DisableOfflineIfEnabledForCurrentSession()
        {
            if (GetOfflineOwner() == OfflineOwner.CurrentUser)
            {
                await DisableOffline();
            }
            else
            {
                _logger.Info("The offline owner configuration is invalid");

            }

        }

        public async Task<OfflineState> GetOfflineState()
        {
            var offlineOwner = GetOfflineOwner();
            var hasPendingChanges = await _localBackend.HasPendingChanges();

            return new OfflineState(offlineOwner, hasPendingChanges);
        }

        /// <summary>
        /// The owner user is a global setting but the flag is per login. For example, a stored
        /// owner with this login's flag false gives OtherUser. Reading the flag first means this
        /// throws SessionNotInitializedException when there is no login data, even if no owner is
        /// stored.
        /// </summary>
        private OfflineOwner GetOfflineOwner()
        {
            var isOfflineSet = _settings.OfflineEnabled.Value;
            var offlineVonUser = _settings.OfflineOwnerUser.Value;
            if (offlineVonUser.IsNull) return OfflineOwner.None;

            return isOfflineSet ? OfflineOwner.CurrentUser : OfflineOwner.OtherUser;
        }

        protected virtual async Task ClearLocalStorages()
        {
            await _localBackend.ClearLoginData();
            await _localBackend.ClearOfflineData();
        }

        /// <summary>
        /// The metadata database is reset only when caching is enabled and no user owns offline
        /// mode.
        /// </summary>
        public async Task TryInvalidateCache()
        {
            if (!_applicationStates.MetadataCachingEnabled.Value)
                return;

            if (GetOfflineOwner() == OfflineOwner.None)
                await _metadataDatabaseHandler.ResetDatabase();
        }

        public async Task TryInitializeCache()
        {
            // The language is part of the reference, so the same user with a different UI language
            // counts as a different cache owner.
            var currentSession = new SessionReference(_session.LoginData, _applicationStates.Language.Value);
            var cacheOwner = await GetCacheOwner();
            GetCacheUsageInformation(cacheOwner, currentSession, out var cacheBelongsToCurrentUser, out var cacheIsOwned);
            
            await SetCachingEnabled(currentSession, cacheBelongsToCurrentUser, cacheIsOwned);
        }

        /// <summary>
        /// OfflineNotFoundException is mapped to null, which the callers treat as an unowned cache.
        /// </summary>
        public async Task<SessionReference> GetCacheOwner()
        {
            try
            {
                return await _metadataDatabaseHandler.GetCacheOwner();
            }
            catch (OfflineNotFoundException)
            {
                return null;
            }
        }

        private void GetCacheUsageInformation(SessionReference cacheOwner, SessionReference currentSession, out bool cacheBelongsToCurrentUser, out bool cacheIsOwned)
        {
            cacheIsOwned = cacheOwner != null;
            cacheBelongsToCurrentUser = cacheOwner != null && cacheOwner.Equals(currentSession);
        }

        private async Task SetCachingEnabled(SessionReference currentSession, bool cacheBelongsToCurrentUser, bool cacheIsOwned)
        {
            switch (GetOfflineOwner())
            {
                // If the cache has no owner, the current session claims it and caching is enabled.
                // If the cache belongs to a different session, including the same user with
                // another language, caching is turned off.
                case OfflineOwner.CurrentUser:
                    if (!cacheIsOwned)
                    {
                        await _metadataDatabaseHandler.StoreCacheOwner(currentSession);
                        cacheBelongsToCurrentUser = true;
                    }
                    _applicationStates.MetadataCachingEnabled.Value = cacheBelongsToCurrentUser;
                    break;
                case OfflineOwner.OtherUser:
                    _applicationStates.MetadataCachingEnabled.Value = false;
                    break;
                // With no offline owner the cache is always enabled, and it is rebuilt for the
                // current session unless it already belongs to that session.
                case OfflineOwner.None:
                    _applicationStates.MetadataCachingEnabled.Value = true;
                    if (!cacheBelongsToCurrentUser)
                    {
                        await _metadataDatabaseHandler.InitializeDatabase(currentSession);
                    }
                    break;
            }
        }
    }
}
