/*
 * Sends rendered content to a connected watch, either rebuilt in full or as a partial update.
 * SynchronizeAsync holds _syncLock for the whole run, returns without doing anything if the
 * connection reports no watch, asks the factory for content, sends it over the connection and then
 * copies the repository's apps etag into application state. On the next call, a stored etag that
 * differs from the repository's current one selects a full rebuild. Otherwise the partial build
 * receives the page ids, image ids and timestamp that the connection reports as synced.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Watch.Connectivity;
using DorvaLin.Core.Watch.Rendering;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Watch.Content;

#endregion

namespace DorvaLin.Core.Watch
{
    /// <summary>Synchronizes the watch content.</summary>
    public class WatchContentSynchronizer : IWatchContentSynchronizer
    {
        private readonly IWatchContentFactory _watchContentFactory;
        private readonly IWatchConnection _watchConnection;
        private readonly IApplicationStates _applicationStates;
        private readonly IWatchInAppDefinitionRepository _watchInAppDefinitionRepository;

        /// <summary>
        /// One lock per instance, taken at the start of SynchronizeAsync and released in its
        /// finally block; it orders only calls made on this synchronizer.
        /// </summary>
        private readonly AsyncLock _syncLock;

        /// <inheritdoc />
        public WatchContentSynchronizer(
            IWatchContentFactory watchContentFactory
            , IWatchConnection watchConnection
            , IApplicationStates applicationStates
            , IWatchInAppDefinitionRepository watchInAppDefinitionRepository
        )
        {
            _watchContentFactory = watchContentFactory;
            _watchConnection = watchConnection;
            _applicationStates = applicationStates;
            _watchInAppDefinitionRepository = watchInAppDefinitionRepository;
            _syncLock = new AsyncLock();
        }

        /// <inheritdoc />
        public async Task SynchronizeAsync(bool forceFullSync = false, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            await _syncLock.Lock();
            // The lock is acquired before the try, so the finally block releases it only after it
            // was taken, including when creating or sending content throws.
            try
            {
                if (await ShouldCreateWatchContentAsync())
                {
                    WatchContent content = await CreateAppsAsync(forceFullSync, cancellationToken);
                    await SendContentAsync(content);
                    // Runs only after sending completes; if sending throws, the stored etag keeps
                    // its old value.
                    SetRenderedWatchAppsEtag();
                }
            }
            finally
            {
                _syncLock.Release();
            }
        }

        private async Task<bool> ShouldCreateWatchContentAsync()
        {
            return await _watchConnection.IsWatchAvailableAsync();
        }

        /// <summary>Creates the watch apps.</summary>
        private async Task<WatchContent> CreateAppsAsync(bool forceFullSync, CancellationToken? token)
        {
            // forceFullSync short-circuits the test, so the etag comparison is skipped when a full
            // sync is forced.
            if (forceFullSync || ShouldCreateFullApps())
                return await CreateFullAppsAsync(token);
            else
                return await CreateAppUpdateAsync(token);
        }

        /// <summary>Determines whether [should create full apps]. </summary>
        /// <returns>
        ///   <c>true</c> if [should create full apps]; otherwise, <c>false</c>.
        /// </returns>
        private bool ShouldCreateFullApps()
        {
            // Example: stored "a" and repository "b" give true and a full rebuild; equal values
            // give a partial update.
            return _applicationStates.RenderedWatchContentAppsEtag.Value != _watchInAppDefinitionRepository.AppsEtag;
        }

        /// <summary>Creates the full apps.</summary>
        /// <param name="token">The token.</param>
        private async Task<WatchContent> CreateFullAppsAsync(CancellationToken? token)
        {
            return await _watchContentFactory.CreateAsync(token);
        }

        /// <summary>Creates the app update.</summary>
        /// <param name="token">The token.</param>
        private async Task<WatchContent> CreateAppUpdateAsync(CancellationToken? token)
        {
            IEnumerable<string> watchPageIds = await _watchConnection.GetSyncedWatchPageIdsAsync();
            IEnumerable<string> watchImageIds = await _watchConnection.GetSyncedWatchImageIdsAsync();
            // Fetched one after another and passed unchanged to CreatePartialAsync; the timestamp
            // may be null.
            DateTime? renderedTimestamp = await _watchConnection.GetSyncedTimestampAsync();

            return await _watchContentFactory.CreatePartialAsync(watchPageIds, watchImageIds, renderedTimestamp, token);
        }
        /// <summary>Sends the content.</summary>
        /// <param name="content">The content.</param>
        private async Task SendContentAsync(WatchContent content)
        {
            await _watchConnection.SendWatchContentAsync(content);
        }

        private void SetRenderedWatchAppsEtag()
        {
            // A null repository etag is stored as an empty string.
            _applicationStates.RenderedWatchContentAppsEtag.Value = _watchInAppDefinitionRepository.AppsEtag ?? string.Empty;
        }
    }
}
