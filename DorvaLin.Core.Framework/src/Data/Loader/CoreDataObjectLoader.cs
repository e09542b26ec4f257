/*
 * Loads a data object either from the local backend used as an offline cache or from the remote
 * backend, and reports progress to the listeners carried in the loading options. If the cached
 * path is chosen, the local copy is returned at once and a background fetch from the remote
 * backend follows. That fetch compares ETags and passes a changed object, or a not-found result,
 * to refresh listeners on the main thread. State listeners get OnLoadingStarted on entry. On the
 * cache path they get OnLoadingFinished only after the background refresh ends, so they still see
 * loading after the caller already has its object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Backend;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Loader
{
    internal class CoreDataObjectLoader : ICoreDataObjectLoader
    {
        private static readonly ILogger Logger = LogManager.Get<CoreDataObjectLoader>();
        private readonly IBackend _backend;
        private readonly ILocalBackend _localBackend;
        private readonly IFeatureSet _featureSet;
        private readonly ISettings _settings;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly INetworkStateProvider _networkStateProvider;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// These three flags are read from the feature and availability sets on every access, not
        /// captured at construction, so each load uses the current values.
        /// </summary>
        private bool TagAsRecentlyUsed => _featureSet.TagAsRecentlyUsed.IsAvailable;
        private bool IncludeMaxJournalId => _availabilitySet.IncludeMaxJournalIdAvailable;
        private bool IncludeIsFavorite => _availabilitySet.FavoriteHandlingOnServerAvailable;

        public CoreDataObjectLoader(IBackend backend, ILocalBackend localBackend, IFeatureSet featureSet, ISettings settings, IAvailabilitySet availabilitySet, INetworkStateProvider networkStateProvider, IMainThreadDispatcher mainThreadDispatcher)
        {
            _backend = backend;
            _localBackend = localBackend;
            _featureSet = featureSet;
            _settings = settings;
            _availabilitySet = availabilitySet;
            _networkStateProvider = networkStateProvider;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Uses the cache only when CanLoadCached allows it. Otherwise it loads from the remote
        /// backend, which signals OnLoadingFinished in its own finally block.
        /// </summary>
        public async Task<IDataObject> LoadCachedAsync(ObjectTypeName objectTypeName, GUID gguid, DataLoadingOptions options = null, CancellationToken? cancellationToken = null)
        {
            OnLoadingStarted(options);

            if (CanLoadCached(options))
            {
                return await LoadFromCache(objectTypeName, gguid, options, cancellationToken);
            }

            return await LoadFromDefaultBackend(objectTypeName, gguid, options, cancellationToken);
        }

        /// <summary>
        /// A direct remote fetch that passes the caller's etag and turns off the recently-used,
        /// max-journal-id and favorite flags. It notifies no listeners.
        /// </summary>
        public async Task<IDataObject> LoadAsync(ObjectTypeName objectTypeName, GUID gguid, string etag, CancellationToken? cancellationToken = null)
        {
            return await _backend.GetDataObject(objectTypeName, gguid, false, false, false, null, etag, cancellationToken);
        }

        private bool CanLoadCached(DataLoadingOptions options)
        {
            // All three conditions must hold, and null options give false. With no network the
            // remote backend is used, since the background refresh needs a connection.
            return options?.CachedLoadingEnabled == true // Activated
                && _settings.OfflineEnabled.Value        // Basic condition for using offline cache
                && _networkStateProvider.NetworkConnectionAvailable;
        }

        private async Task<IDataObject> LoadFromCache(ObjectTypeName objectTypeName, GUID gguid, DataLoadingOptions options, CancellationToken? cancellationToken)
        {
            // Start loading from offline cache
            IDataObject dataObject;
            try
            {
                dataObject = await LoadDataObjectFromSpecificBackend(_localBackend, objectTypeName, gguid, options, cancellationToken);
                // The cached ETag is captured so the background refresh can tell whether the
                // server copy differs. The refresh is not awaited, so the caller gets the cached
                // object without waiting for the network.
                var etag = ((IETagObject) dataObject).ETag;
                RefreshCachedDataObjectInBackground(objectTypeName, gguid, etag, options, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                // Cancellation ends the load for state listeners here because no background
                // refresh was started to do it.
                OnLoadingFinished(options);
                throw;
            }
            catch (BackendException)
            {
                // If offline-load fails, we retry loading from backend.
                dataObject = await LoadFromDefaultBackend(objectTypeName, gguid, options, cancellationToken);
            }

            return dataObject;
        }

        private void RefreshCachedDataObjectInBackground(ObjectTypeName objectTypeName, GUID gguid, string cachedEtag, DataLoadingOptions options, CancellationToken? cancellationToken)
        {
            // StartNew with an async lambda returns a task that completes at the lambda's first
            // await, and Forget discards it. Failures are therefore handled inside
            // RefreshCachedDataObject.
            Task.Factory.StartNew(async () => await RefreshCachedDataObject(objectTypeName, gguid, cachedEtag, options, cancellationToken)).Forget();
        }

        private async Task RefreshCachedDataObject(ObjectTypeName objectTypeName, GUID gguid, string cachedEtag, DataLoadingOptions options, CancellationToken? cancellationToken)
        {
            try
            {
                var dataObject = await LoadDataObjectFromSpecificBackend(_backend, objectTypeName, gguid, options, cancellationToken);

                // Example: cached ETag "A" and server ETag "B" notify refresh listeners, while "A"
                // and "A" notify none. A null result is ignored.
                if (dataObject != null && !string.Equals(((IETagObject)dataObject).ETag, cachedEtag))
                {
                    OnDataObjectRefreshed(options, dataObject);
                }
            }
            catch (NotFoundException)
            {
                OnDataObjectNoLongerAvailable(options, objectTypeName, gguid);
            }
            catch (Exception e)
            {
                Logger.Error("Failed refreshing data object", e);
            }
            finally
            {
                // This is where the cache path reports loading finished, possibly on a thread-pool
                // thread rather than the caller's thread.
                OnLoadingFinished(options);
            }
        }

        private async Task<IDataObject> LoadFromDefaultBackend(ObjectTypeName objectTypeName, GUID gguid, DataLoadingOptions options, CancellationToken? cancellationToken)
        {
            try
            {
                return await LoadDataObjectFromSpecificBackend(_backend, objectTypeName, gguid, options, cancellationToken);
            }
            finally
            {
                // The finally block reports finished even when the fetch throws, and the exception
                // still reaches the caller.
                OnLoadingFinished(options);
            }
        }

        private async Task<IDataObject> LoadDataObjectFromSpecificBackend(ICommonBackend backend, ObjectTypeName objectTypeName, GUID gguid, DataLoadingOptions options, CancellationToken? cancellationToken)
        {
            // The object is tagged as recently used only when the feature is available and the
            // options ask for it. Null options mean no tag.
            var getTagAsRecentlyUsed = TagAsRecentlyUsed && (options?.TagAsRecentlyUsed == true);
            // The etag argument is null here, so the backend is given no cached version to compare
            // against.
            var dataObject = await backend.GetDataObject(objectTypeName, gguid, getTagAsRecentlyUsed, IncludeMaxJournalId, IncludeIsFavorite, null, null, cancellationToken);
            return dataObject;
        }

        private void OnLoadingStarted(DataLoadingOptions options)
        {
            if (options == null)
            {
                return;
            }

            // State listeners are called on the caller's thread, unlike refresh listeners.
            foreach (IDataLoadingStateChangeListener loadingStateListener in options.StateChangeListeners)
            {
                loadingStateListener.OnLoadingStarted();
            }
        }

        private void OnLoadingFinished(DataLoadingOptions options)
        {
            if (options == null)
            {
                return;
            }

            foreach (IDataLoadingStateChangeListener loadingStateListener in options.StateChangeListeners)
            {
                loadingStateListener.OnLoadingFinished();
            }
        }

        private void OnDataObjectRefreshed(DataLoadingOptions options, IDataObject refreshedDataObject)
        {
            if (options == null)
            {
                return;
            }

            // Refresh notifications come from the background task, so they are marshalled to the
            // main thread before listeners run.
            _mainThreadDispatcher.Invoke(() =>
            {
                foreach (IDataLoadingRefreshListener refreshListener in options.RefreshListeners)
                {
                    refreshListener.OnDataObjectRefreshed(refreshedDataObject);
                }
            });
        }

        private void OnDataObjectNoLongerAvailable(DataLoadingOptions options, ObjectTypeName objectTypeName, GUID gguid)
        {
            if (options == null)
            {
                return;
            }

            // This uses the same main-thread dispatch as refreshed objects, so listeners can react
            // to the removal there.
            _mainThreadDispatcher.Invoke(() =>
            {
                foreach (IDataLoadingRefreshListener refreshListener in options.RefreshListeners)
                {
                    refreshListener.OnDataObjectNoLongerAvailable(objectTypeName, gguid);
                }
            });
        }
    }
}
