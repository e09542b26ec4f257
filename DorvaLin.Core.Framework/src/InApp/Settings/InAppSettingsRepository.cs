/*
 * Keeps one settings object per in-app id, built from schemas fetched from the backend.
 * InitializeAsync empties the cache. Only if the server reports the settings endpoints as
 * available does it fetch every app schema and store an InAppSettings for each. A failure is
 * logged rather than thrown, so the cache can stay empty or partly filled. TryGetSettings reads
 * only this cache, so it finds nothing before initialization or when the feature is off.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VelreRa.Caching;
using VelreRa.Logging;
using DorvaLin.Core.Base.Backend.Caching;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Crafty.Settings;

namespace DorvaLin.Core.Framework.InApp.Settings
{
    internal class InAppSettingsRepository
        : IInAppSettingsRepository
    {
        private static readonly ILogger Logger = LogManager.Get<InAppSettingsRepository>();

        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackend _backend;

        private readonly SessionAwareKeyValueCache<string, IInAppSettings> _settings;

        public InAppSettingsRepository(
            IServerFeatureSet serverFeatureSet,
            IBackend backend,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _serverFeatureSet = serverFeatureSet;
            _backend = backend;
            _settings = new SessionAwareKeyValueCache<string, IInAppSettings>(sessionAwareCacheManager);
        }

        async Task IInAppSettingsRepository.InitializeAsync()
        {
            // Clearing first means a re-initialization never keeps entries from an earlier run,
            // even when it returns early.
            _settings.Clear();

            if (!_serverFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
            {
                return;
            }

            try
            {
                CraftyAppSettingSchemas appSettingsSchemas = await _backend.GetCraftyAppSettingSchemas();

                foreach (KeyValuePair<string, CraftyAppSettingSchema> appSettingsSchema in appSettingsSchemas.Apps)
                {
                    // Indexer assignment overwrites, so a repeated key keeps the schema seen last.
                    _settings[appSettingsSchema.Key] = new InAppSettings(_backend, appSettingsSchema.Key, appSettingsSchema.Value);
                }
            }
            catch (Exception e)
            {
                // Entries stored before the failure stay in the cache.
                Logger.Error("Failed initializing in-app settings.", e);
            }
        }

        public bool TryGetSettings(string inAppId, out IInAppSettings inAppSettings)
        {
            // Returns false, with inAppSettings left at its default, when the id was never loaded.
            return _settings.TryGetValue(inAppId, out inAppSettings);
        }
    }
}
