/*
 * Decides whether data objects and views may be marked as favourites, carries out marking and
 * unmarking through the two favorizer services, and reports each outcome through change events and
 * on-screen notifications. It also keeps two caches of favourite states, one for data objects and
 * one for views, keyed by object type and then by GUID. List screens use these caches to set
 * overlay icons on their items. Every read, fill, invalidation and clear of these caches is posted
 * as a job to ListUpdateQueue rather than done directly. Besides the favourite changes made here,
 * each qualifying successful sync also queues a full clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.OpenSync;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

    public class FavorizingHandler : IFavorizingHandler
    {
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectFavorizer _dataObjectFavorizer;
        private readonly IViewObjectFavorizer _viewObjectFavorizer;
        private readonly ILocalBackend _localBackend;
        private readonly ISettings _settings;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ITransitionResolverService _transitionResolverService;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IOpenSyncConfiguration _openSyncConfiguration;
        /// <summary>
        /// Maps object type to a GUID-to-state table loaded in one call per type. A missing type
        /// key means "not loaded", so removing a key forces the next list refresh to reload that
        /// whole type.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>> _dataObjectFavoriteCache = new Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>>();
        private readonly Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>> _viewFavoriteCache = new Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>>();

        /// <summary>
        /// Queue shared by list refresh jobs, per-type invalidations and the post-sync clear, so
        /// all cache work goes through one place.
        /// </summary>
        internal AsyncQueue ListUpdateQueue { get; } = new AsyncQueue();

        /// <summary>
        /// Set of object types that have a search form, built by GetObjectTypeNamesWithSearchForms
        /// on first access of Value instead of in the constructor.
        /// </summary>
        private readonly SessionAwareLazy<HashSet<ObjectTypeName>> _objectTypeNamesWithSearchFormsLazy;

        public FavorizingHandler(
            IWindowManager windowManager,
            IDataObjectFavorizer dataObjectFavorizer,
            IViewObjectFavorizer viewObjectFavorizer,
            ILocalBackend localBackend,
            ISettings settings,
            IMainThreadDispatcher mainThreadDispatcher,
            ISynchronizationManager synchronizationManager,
            ISessionAwareCacheManager sessionAwareCacheManager,
            ITransitionResolverService transitionResolverService,
            IServerFeatureSet serverFeatureSet,
            IOpenSyncConfiguration openSyncConfiguration)
        {
            _windowManager = windowManager;
            _dataObjectFavorizer = dataObjectFavorizer;
            _viewObjectFavorizer = viewObjectFavorizer;
            _localBackend = localBackend;
            _settings = settings;
            _mainThreadDispatcher = mainThreadDispatcher;
            _transitionResolverService = transitionResolverService;
            _serverFeatureSet = serverFeatureSet;
            _openSyncConfiguration = openSyncConfiguration;

            // The factory is only passed here, not called, so building the transition list is
            // deferred until the first favourability check.
            _objectTypeNamesWithSearchFormsLazy = new SessionAwareLazy<HashSet<ObjectTypeName>>(sessionAwareCacheManager, GetObjectTypeNamesWithSearchForms);

            synchronizationManager.SyncStateChanged += OnSyncStateChanged;
        }

        public bool IsFavorizable(ICoreDataObject coreDataObject)
        {
            // A null object is never favourable. Otherwise its type must qualify and it must not
            // be an excluded appointment.
            return coreDataObject != null &&
                   IsFavorizable(coreDataObject.ObjectType) &&
                   !IsNonSynchronizableAppointment(coreDataObject);
        }

        public bool IsFavorizable(ObjectType objectType)
        {
            // A type qualifies only if it has a search form and OpenSync supports it for data
            // objects. A null type returns false.
            return objectType != null && SearchFormExistsForObjectTypeName(objectType.Name) &&
                _openSyncConfiguration.IsSupportedObjectTypeNameForDataObjects(objectType.Name);
        }

        private bool IsNonSynchronizableAppointment(ICoreDataObject coreDataObject)
        {
            // Excludes appointments flagged as sync records, unless the server reports the feature
            // that returns sync-record permissions for such records. Other object types are never
            // excluded here.
            return coreDataObject.ObjectTypeName == ObjectTypeNames.Appointment &&
                coreDataObject[FieldNames.Appointment.IsSyncRecord].GetValue<bool>() &&
                !_serverFeatureSet.SyncReturnsSyncRecordPermissionsForExchangeSyncRecords.IsAvailable;
        }

        public bool IsFavorizable(ICoreViewObject coreViewObject)
        {
            // Views have an extra gate: the server must offer the views sync feature. The OpenSync
            // check uses the view-specific list rather than the data-object list.
            return coreViewObject != null &&
                _serverFeatureSet.SyncFeatureViews.IsAvailable &&
                SearchFormExistsForObjectTypeName(coreViewObject.ObjectType.Name) &&
                _openSyncConfiguration.IsSupportedObjectTypeNameForViews(coreViewObject.ObjectType.Name);
        }

        private bool SearchFormExistsForObjectTypeName(ObjectTypeName objectTypeName)
        {
            return _objectTypeNamesWithSearchFormsLazy.Value.Contains(objectTypeName);
        }

        private HashSet<ObjectTypeName> GetObjectTypeNamesWithSearchForms()
        {
            try
            {
                // Transitions whose form has no primary mass-data item yield a null name, and
                // these are filtered out. The HashSet also removes duplicate type names from
                // several transitions.
                return new HashSet<ObjectTypeName>(GetAllSearchFormTransitions().Select(GetObjectTypeNameFromTransition).Where(objectTypeName => !string.IsNullOrEmpty(objectTypeName)));
            }
            catch
            {
                // Any failure while resolving transitions gives an empty set, so every
                // IsFavorizable check then returns false instead of throwing.
                return new HashSet<ObjectTypeName>();
            }
        }

        private IEnumerable<Transition> GetAllSearchFormTransitions()
        {
            var intentProperty = new IntentProperty("smartdesign.base.ShowSearch");
            return _transitionResolverService.GetAllTransitionsForIntent(intentProperty);
        }

        private ObjectTypeName GetObjectTypeNameFromTransition(Transition transition)
        {
            // Returns null when the form context has no primary
            // DataObjectMassDataContextItemDefinition or that item has no object type.
            return transition.FormDefinition.Context.GetPrimaryItemOfType<DataObjectMassDataContextItemDefinition>()?.ObjectType?.Name;
        }

        public async Task<FavorizationState> GetFavorizationStateAsync(ICoreDataObject coreDataObject)
        {
            return await _dataObjectFavorizer.GetFavorizationStateAsync(coreDataObject);
        }

        public async Task<FavorizationState> GetFavorizationStateAsync(ICoreViewObject coreViewObject)
        {
            return await _viewObjectFavorizer.GetFavorizationStateAsync(coreViewObject);
        }

        /// <summary>
        /// First writes the in-progress state locally, invalidates the type's cache and raises the
        /// event, so lists can show the in-progress overlay before the possibly slow favorizer
        /// call. The finally block then reads back the real stored state and reports that, instead
        /// of relying on whether an exception occurred.
        /// </summary>
        public async Task Favorize(ICoreDataObject coreDataObject)
        {
            try
            {
                await _localBackend.SetDataObjectFavorizationInProgress(coreDataObject.WrappedDataObject);
                ScheduleInvalidateFavoriteCache(_dataObjectFavoriteCache, coreDataObject.ObjectTypeName);
                TriggerDataObjectFavoriteChanged(coreDataObject, FavorizationState.FavorizationInProgress);

                // Exceptions from here, or from the local write above, are traced and swallowed,
                // and the finally block still runs.
                await _dataObjectFavorizer.Favorize(coreDataObject);
            }
            catch (Exception exception)
            {
                exception.TraceError();
            }
            finally
            {
                // Invalidated a second time because the stored state changed again after the first
                // invalidation was queued.
                ScheduleInvalidateFavoriteCache(_dataObjectFavoriteCache, coreDataObject.ObjectTypeName);
                var favorizationState = await GetFavorizationStateAsync(coreDataObject);
                // Any result other than Favorized, including one still in progress, is reported as
                // NotFavorized with the failure notification. For example, if the favorizer throws
                // and the stored state is still FavorizationInProgress, listeners receive
                // NotFavorized.
                if (favorizationState == FavorizationState.Favorized)
                {
                    TriggerDataObjectFavoriteChanged(coreDataObject, FavorizationState.Favorized);
                    ShowNotification(Strings.NotificationMarkAsFavourite, "notification_icon_mark_favorite");
                }
                else
                {
                    TriggerDataObjectFavoriteChanged(coreDataObject, FavorizationState.NotFavorized);
                    ShowNotification(Strings.NotificationMarkAsFavouriteFailed, "notification_icon_warning");
                }
            }
        }

        /// <summary>
        /// Follows the same sequence as the data-object overload. It first shows a starting
        /// notification, and it writes the in-progress state by type name and GUID rather than from
        /// a wrapped object.
        /// </summary>
        public async Task Favorize(ICoreViewObject coreViewObject)
        {
            try
            {
                ShowNotification(Strings.NotificationForStartingMarkViewAsOffline, "notification_icon_mark_favorite");

                await _localBackend.SetViewFavorizationState(coreViewObject.ObjectTypeName, coreViewObject.GGUID, FavorizationState.FavorizationInProgress);
                ScheduleInvalidateFavoriteCache(_viewFavoriteCache, coreViewObject.ObjectTypeName);
                TriggerViewFavoriteChanged(coreViewObject, FavorizationState.FavorizationInProgress);

                await _viewObjectFavorizer.Favorize(coreViewObject);
            }
            catch (Exception exception)
            {
                exception.TraceError();
            }
            finally
            {
                ScheduleInvalidateFavoriteCache(_viewFavoriteCache, coreViewObject.ObjectTypeName);
                var favorizationState = await GetFavorizationStateAsync(coreViewObject);
                if (favorizationState == FavorizationState.Favorized)
                {
                    TriggerViewFavoriteChanged(coreViewObject, FavorizationState.Favorized);
                    ShowNotification(Strings.NotificationMarkViewAsFavourite, "notification_icon_mark_favorite");
                }
                else
                {
                    TriggerViewFavoriteChanged(coreViewObject, FavorizationState.NotFavorized);
                    ShowNotification(Strings.NotificationMarkAsFavouriteFailed, "notification_icon_warning");
                }
            }
        }

        /// <summary>
        /// Unmarking has no in-progress phase. Only after the favorizer succeeds are the cache
        /// invalidated, the event raised and the success notification shown. On failure only the
        /// warning appears, and the cache and listeners are left untouched.
        /// </summary>
        public async Task Unfavorize(ICoreDataObject coreDataObject)
        {
            try
            {
                await _dataObjectFavorizer.Unfavorize(coreDataObject);
                ScheduleInvalidateFavoriteCache(_dataObjectFavoriteCache, coreDataObject.ObjectTypeName);
                TriggerDataObjectFavoriteChanged(coreDataObject, FavorizationState.NotFavorized);
                ShowNotification(Strings.NotificationUnmarkAsFavourite, "notification_icon_unmark_favorite");
            }
            catch (Exception exception)
            {
                exception.TraceError(this);
                ShowNotification(Strings.NotificationUnmarkAsFavouriteFailed, "notification_icon_warning");
            }
        }

        /// <summary>
        /// View counterpart of the data-object Unfavorize, with the same success-only invalidation
        /// and event, but using view-specific notification texts.
        /// </summary>
        public async Task Unfavorize(ICoreViewObject coreViewObject)
        {
            try
            {
                await _viewObjectFavorizer.Unfavorize(coreViewObject);
                ScheduleInvalidateFavoriteCache(_viewFavoriteCache, coreViewObject.ObjectTypeName);
                TriggerViewFavoriteChanged(coreViewObject, FavorizationState.NotFavorized);
                ShowNotification(Strings.NotificationUnmarkViewAsFavourite, "notification_icon_unmark_favorite");
            }
            catch (Exception exception)
            {
                exception.TraceError(this);
                ShowNotification(Strings.NotificationUnmarkViewAsFavouriteFailed, "notification_icon_warning");
            }
        }

        public event FavoriteStateChangedEventHandler<ICoreDataObject> DataObjectFavoriteChanged;

        public event FavoriteStateChangedEventHandler<ICoreViewObject> ViewFavoriteChanged;

        private void TriggerDataObjectFavoriteChanged(ICoreDataObject coreDataObject, FavorizationState newState)
        {
            // Handlers run synchronously on the calling thread. Nothing here dispatches to the
            // main thread.
            DataObjectFavoriteChanged?.Invoke(new FavoriteStateChangedEventArgs<ICoreDataObject>(coreDataObject, newState));
        }

        private void TriggerViewFavoriteChanged(ICoreViewObject coreViewObject, FavorizationState newState)
        {
            ViewFavoriteChanged?.Invoke(new FavoriteStateChangedEventArgs<ICoreViewObject>(coreViewObject, newState));
        }

        private void ShowNotification(string message, string icon)
        {
            // The third argument is null.
            var notificationViewModel = new NotificationViewModel(message, icon, null);
            _windowManager.ShowNotification(notificationViewModel);
        }

        public void UpdateListItemOverlays(IReadOnlyCollection<MassDataListItemViewModel> dataObjectListItems)
        {
            // Returns at once for an empty list or when offline is disabled, so no job is queued
            // and no favourite states are loaded.
            if (dataObjectListItems.Count == 0 || !_settings.OfflineEnabled.Value)
            {
                return;
            }
            // The items are copied into a new list before queuing, so the job works on the items
            // as they were at call time even if the caller's collection changes later.
            ListUpdateQueue.Enqueue(() => UpdateListItemOverlaysAsync(new List<MassDataListItemViewModel>(dataObjectListItems)));
        }

        public void UpdateListItemOverlays(IReadOnlyCollection<ViewsListItemViewModel> viewListItems)
        {
            if (viewListItems.Count == 0 || !_settings.OfflineEnabled.Value)
            {
                return;
            }
            ListUpdateQueue.Enqueue(() => UpdateListItemOverlaysAsync(new List<ViewsListItemViewModel>(viewListItems)));
        }

        private async Task UpdateListItemOverlaysAsync(IReadOnlyCollection<MassDataListItemViewModel> dataObjectListItems)
        {
            // The two steps must run in this order. Overlays are taken only from cache entries, so
            // any type not loaded first would get an empty icon.
            await RefreshFavoriteGuidCacheAsync(dataObjectListItems, _dataObjectFavoriteCache, _dataObjectFavorizer);
            UpdateListItemOverlays(dataObjectListItems, _dataObjectFavoriteCache);
        }

        private async Task UpdateListItemOverlaysAsync(IReadOnlyCollection<ViewsListItemViewModel> viewListItems)
        {
            await RefreshFavoriteGuidCacheAsync(viewListItems, _viewFavoriteCache, _viewObjectFavorizer);
            UpdateListItemOverlays(viewListItems, _viewFavoriteCache);
        }

        private void ScheduleInvalidateFavoriteCache(Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>> favoriteCache, ObjectTypeName objectTypeName)
        {
            // The removal is queued rather than done at once, so it takes its place among refresh
            // jobs that read and fill the same dictionary.
            ListUpdateQueue.Enqueue(() =>
            {
                favoriteCache.Remove(objectTypeName);
                return Task.CompletedTask;
            });
        }

        // 1. creates new or updates existing cache
        private async Task RefreshFavoriteGuidCacheAsync<T>(
            IEnumerable<ListItemViewModel<T>> items,
            Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>> favoriteGuidCache, IFavorizer<T> favorizer) where T : ICoreXrmObject
        {
            // Yields one type name per non-null item, with repeats. The ContainsKey check below
            // makes a repeated type cost only one load. For example, three items of type A and one
            // of type B cause two loads.
            var objectTypeNames = items.Where(item => item != null && item.Object != null).Select(item => item.Object.ObjectTypeName);
            foreach (var objectTypeName in objectTypeNames)
            {
                if (!favoriteGuidCache.ContainsKey(objectTypeName))
                {
                    // An exception here ends the queued job before the overlays are applied. Types
                    // already loaded in this loop stay cached.
                    favoriteGuidCache[objectTypeName] = await favorizer.GetFavorizationStatesAsync(objectTypeName);
                }
            }
        }

        // 2. use cache
        private void UpdateListItemOverlays<T>(
            IEnumerable<ListItemViewModel<T>> items,
            Dictionary<ObjectTypeName, IDictionary<GUID, FavorizationState>> favoriteGuidCache) where T : ICoreXrmObject
        {
            foreach (var item in items)
            {
                // The icon is empty when the item has no object or GUID, when its type is not
                // cached, or when its GUID is missing from that type's table. The last case is how
                // non-favourite objects get no overlay.
                var overlayIcon = item.Object != null &&
                                  item.Object.GGUID != null &&
                                  favoriteGuidCache.TryGetValue(item.Object.ObjectTypeName, out IDictionary<GUID, FavorizationState> overlayIconFavoriteCache) &&
                                  overlayIconFavoriteCache.TryGetValue(item.Object.GGUID, out FavorizationState favorizationState) ?
                    GetOverlayIconName(favorizationState) :
                    string.Empty;

                // Only changed icons are dispatched to the main thread, so a refresh where nothing
                // changed does no UI work.
                if (!string.Equals(overlayIcon, item.OverlayIcon))
                {
                    // The lambda captures this iteration's item and icon. Each loop pass
                    // dispatches its own pair, even though the assignment may run later on the
                    // main thread.
                    _mainThreadDispatcher.Invoke(() => { item.OverlayIcon = overlayIcon; });
                }
            }
        }

        private string GetOverlayIconName(FavorizationState favorizationState)
        {
            switch (favorizationState)
            {
                case FavorizationState.Favorized:
                    // Favourite items show the offline-available overlay.
                    return "overlay_offline_available";

                case FavorizationState.FavorizationInProgress:
                    return "overlay_offline_favorization_in_progress";

                // NotFavorized and any other state show no overlay.
                default:
                    return string.Empty;
            }
        }

        #region Cache Management

        private void OnSyncStateChanged(object sender, SyncExecutionStateChangedEventArgs eventArgs)
        {
            // Only successful quick or full syncs (Full carries the Quick bit) that include data
            // objects can change favourite states. Syncs started by a favourite change are skipped
            // because marking and unmarking already invalidate their own type.
            if (eventArgs.NewState != SyncExecutionState.Succeeded ||
                !eventArgs.Config.Type.HasFlag(SyncType.Quick) ||
                !eventArgs.Config.IncludesDataObjects ||
                eventArgs.Config.Trigger == SyncTrigger.FavoriteChanged)
            {
                return;
            }

            ListUpdateQueue.Enqueue(() =>
            {
                // Both caches are cleared completely, so the next refresh reloads every type it
                // shows for both data objects and views.
                ClearFavoriteCaches();
                return Task.CompletedTask;
            });
        }

        private void ClearFavoriteCaches()
        {
            _dataObjectFavoriteCache?.Clear();
            _viewFavoriteCache?.Clear();
        }

        #endregion
    }
}
