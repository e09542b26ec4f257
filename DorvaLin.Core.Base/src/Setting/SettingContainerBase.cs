/*
 * Builds settings for derived containers and resolves their storage at access time. Global
 * settings ask the provider for its global storage, and session settings ask the session. When
 * either is missing, a storage that keeps nothing, returns the caller's default and logs a warning
 * is used instead.
 */
using VelreRa.Logging;
using DorvaLin.Core.Base.Session;

namespace DorvaLin.Core.Base.Setting
{
    public abstract class SettingContainerBase
    {
        /// <summary>
        /// Static, so shared by every container: each new container overwrites the provider and
        /// session that all existing settings resolve against.
        /// </summary>
        private static ISettingStorageProvider _settingStorageProvider;
        private static ISession _session;

        private class NullSettingStorage : ISettingStorage
        {
            private static readonly ILogger Logger = LogManager.Get<NullSettingStorage>();

            public void Store<T>(string key, T value)
            {
                Logger.Warn($"Storing null setting key {key} to {value}");
            }

            public T Read<T>(string key, T defaultValue)
            {
                Logger.Warn($"Reading null setting key {key}");
                return defaultValue;
            }

            public void Delete(string key)
            {
                Logger.Warn($"Deleting null setting key {key}");
            }
        }

        protected SettingContainerBase(ISettingStorageProvider settingStorageProvider, ISession session)
        {
            _settingStorageProvider = settingStorageProvider;
            _session = session;
        }

        protected static Setting<T> AGlobalSetting<T>(string id)
        {
            return Setting.Create<T>(GetGlobalSettingStorage, id);
        }

        protected static Setting<T> ASessionSetting<T>(string id)
        {
            return Setting.Create<T>(GetSessionSettingStorage, id);
        }

        private static ISettingStorage GetGlobalSettingStorage()
        {
            // A new no-op storage is built on each call while the provider or its global storage
            // is null.
            return _settingStorageProvider?.Global ?? new NullSettingStorage();
        }

        private static ISettingStorage GetSessionSettingStorage()
        {
            return _session?.SettingStorage ?? new NullSettingStorage();
        }
    }
}
