/*
 * Pulls each app's effective Crafty settings from the online backend into that app's local
 * metadata storage. Run checks cancellation and whether the server offers the settings endpoints,
 * then starts one sync per app id and waits for all of them. Each sync sends the cached etag so an
 * unchanged entity comes back as NotModifiedException and is left alone. A fresh result is stored,
 * NotFoundException deletes the local copy, a missing connection is ignored, and other backend
 * failures are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity.Crafty.Settings;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    public class EffectiveCraftyAppSettingsSynchronizer : ISynchronizer
    {
        protected static readonly ILogger Logger = LogManager.Get<EffectiveCraftyAppSettingsSynchronizer>();

        private readonly IOnlineBackend _onlineBackend;
        private readonly ILocalBackend _localBackend;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IReadOnlyList<string> _appIdsWithSettings;

        public EffectiveCraftyAppSettingsSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, IServerFeatureSet serverFeatureSet, IReadOnlyList<string> appIdsWithSettings)
        {
            _onlineBackend = onlineBackend;
            _localBackend = localBackend;
            _serverFeatureSet = serverFeatureSet;
            // A null list becomes empty, so Run's WhenAll then completes at once with nothing to
            // sync.
            _appIdsWithSettings = appIdsWithSettings ?? Array.Empty<string>();
        }

        public async Task Run(CancellationToken? cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();

            if (!_serverFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
                return;

            // The apps sync concurrently, not one after another. An exception not caught inside
            // SynchronizeSettingsForAppAsync, such as a cancellation, surfaces from this await.
            await Task.WhenAll(_appIdsWithSettings.Select(appId => SynchronizeSettingsForAppAsync(appId, cancellationToken)));
        }

        private async Task SynchronizeSettingsForAppAsync(string appId, CancellationToken? cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();

            var metadataStorage = _localBackend.MetadataStorages.GetEffectiveCraftyAppSettings(appId);

            var cachedEtag = string.Empty;
            try
            {
                var cachedEntityEtag = await metadataStorage.LoadEtagAsync();

                // The refresh marker and a never-stored entity (MetadataNotStoredException) both
                // leave cachedEtag as the empty string, so no stored etag is offered to the
                // backend.
                if (cachedEntityEtag != "to_be_refreshed")
                    cachedEtag = cachedEntityEtag;
            }
            catch (MetadataNotStoredException)
            { }

            try
            {
                var onlineSettings = await _onlineBackend.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);

                await metadataStorage.StoreAsync(onlineSettings);
            }
            catch (NotModifiedException)
            { }
            catch (NotFoundException)
            {
                // The server has no settings for this app, so the stale local copy is dropped
                // rather than kept.
                await metadataStorage.RemoveAsync();
            }
            catch (NoConnectionException)
            { }
            catch (BackendException ex)
            {
                Logger.Error($"Failed to synchronize Crafty settings for {appId}.", ex);
            }
        }
    }
}
