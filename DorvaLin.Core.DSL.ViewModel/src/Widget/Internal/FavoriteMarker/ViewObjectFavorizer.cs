/*
 * Marks and unmarks views as favorites for offline sync, storing the flag through the local
 * backend and queuing a view synchronization after each change. Favorizing first checks the server
 * connection and, unless the feature set puts the offline view limit on the server side, the local
 * view count against the configured limit. A refused request resets the stored state to not
 * favorized and shows a hint dialog. After the sync is queued, the settings and the stored view
 * are read again: a local overflow is undone, while a server-side rejection is only reported.
 * Single-state reads fall back to not favorized on backend errors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

    public sealed class ViewObjectFavorizer : IViewObjectFavorizer, IFavorizer<ICoreViewObject>
    {
        private readonly ISynchronizationManager _syncManager;

        private readonly ILocalBackend _localBackend;

        private readonly IWindowManager _windowManager;

        private readonly IFeatureSet _featureSet;

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public ViewObjectFavorizer(ILocalBackend localBackend, ISynchronizationManager syncManager,
            IWindowManager windowManager, IDeviceInfoProvider deviceInfoProvider, IFeatureSet featureSet)
        {
            _localBackend = localBackend;
            _syncManager = syncManager;
            _windowManager = windowManager;
            _featureSet = featureSet;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public async Task<FavorizationState> GetFavorizationStateAsync(ICoreViewObject favorizableObject)
        {
            try
            {
                return await _localBackend.GetViewFavorizationState(favorizableObject.ObjectTypeName,
                    favorizableObject.GGUID);
            }
            catch (BackendException)
            {
                // A backend failure is reported as not favorized, so callers get a state instead
                // of the exception.
                return FavorizationState.NotFavorized;
            }
        }

        public async Task<bool> Favorize(ICoreViewObject viewObject)
        {
            // Offline, the stored state is forced back to NotFavorized before the hint dialog, so
            // nothing stays marked and false is returned.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _localBackend.SetViewFavorizationState(viewObject.ObjectTypeName, viewObject.GGUID,
                    FavorizationState.NotFavorized);
                await _windowManager.ShowDialogAsync(Strings.DialogHintTitle,
                    Strings.ErrorMessageRequireInternetConnection);
                return false;
            }
            var viewSettings = await GetViewSettings();
            // The pre-check uses >=, so with ViewLimit 5 and 5 offline views already counted,
            // another favorite is refused here before anything is written.
            if (await ReachedMaximumViewLimit(viewSettings))
            {
                await _localBackend.SetViewFavorizationState(viewObject.ObjectTypeName, viewObject.GGUID,
                    FavorizationState.NotFavorized);
                await ShowToManyViewsNotification(viewSettings);

                return false;
            }
            await UpdateViewFavoriteAsync(viewObject, true);
            // Favorize awaits the queue call, unlike Unfavorize, so the checks that follow run
            // only after QueueSync's task has completed.
            await _syncManager.QueueSync(new SyncConfig(SyncType.SynchronizeAllViews, SyncScope.DataObjects,
                SyncTrigger.FavoriteChanged));

            return await CheckViewsAfterFavorization(viewObject);
        }

        private async Task<ISyncViewSettings> GetViewSettings()
        {
            // A missing stored configuration is replaced with a default SyncConfiguration, whose
            // view settings then supply both limits.
            var syncConfiguration = await _localBackend.GetSyncConfiguration() ?? new SyncConfiguration();
            return syncConfiguration.Settings.View;
        }

        private async Task<bool> ReachedMaximumViewLimit(ISyncViewSettings viewSettings)
        {
            // When the server enforces the limit, local counting is skipped; a server refusal
            // shows up later as a view whose IsFavorite is false.
            if (_featureSet.OfflineViewLimitOnServerSide.IsAvailable)
            {
                return false;
            }
            int activeViewCount = await _localBackend.GetOfflineViewCount();
            return activeViewCount >= viewSettings.ViewLimit;
        }

        private async Task<bool> CheckViewsAfterFavorization(ICoreViewObject viewObject)
        {
            var viewSettings = await GetViewSettings();
            // The post-check uses > rather than >=, since the count may now include the new
            // favorite: with ViewLimit 5, a count of 5 passes and 6 triggers Unfavorize and the
            // too-many-views dialog.
            if (await HasExceededMaximumViewLimit(viewSettings))
            {
                await Unfavorize(viewObject);
                await ShowToManyViewsNotification(viewSettings);
                return false;
            }
            var view = await TryGetViewObject(viewObject);
            // A view that is missing (OfflineNotFoundException) or not marked favorite is treated
            // as rejected; the dialog is shown, but the stored state is not reset here.
            if (ServerSideFavorizationFailed(view))
            {
                await ShowToManyViewsNotification(viewSettings);
                return false;
            }
            // Reaching this point returns true even when the record-limit dialog appears, because
            // that dialog only informs and does not undo the favorite.
            await ShowMaximumRecordNotificationIfNeeded(viewSettings, view);

            return true;
        }

        private async Task<IViewObject> TryGetViewObject(ICoreViewObject viewObject)
        {
            try
            {
                return await _localBackend.GetViewObject(viewObject.ObjectTypeName, viewObject.GGUID);
            }
            catch (OfflineNotFoundException)
            {
                return null;
            }
        }

        private static bool ServerSideFavorizationFailed(IViewObject view)
        {
            return view == null || !view.IsFavorite;
        }

        private async Task<bool> HasExceededMaximumViewLimit(ISyncViewSettings viewSettings)
        {
            int activeViewCount = await _localBackend.GetOfflineViewCount();
            return activeViewCount > viewSettings.ViewLimit;
        }

        private async Task ShowMaximumRecordNotificationIfNeeded(ISyncViewSettings viewSettings, IViewObject view)
        {
            if (viewSettings.ExceedsOfflineRecordCount(view))
            {
                await _windowManager.ShowDialogAsync(Strings.DialogHintTitle,
                    string.Format(Strings.NotificationOfflineToManyRecordsInView, viewSettings.ViewRecordLimit));
            }
        }

        private async Task ShowToManyViewsNotification(ISyncViewSettings viewSettings)
        {
            int? maximumViewCount = viewSettings.ViewLimit;
            await _windowManager.ShowDialogAsync(Strings.DialogHintTitle,
                string.Format(Strings.NotificationOfflineToManyViews, maximumViewCount));
        }

        public async Task Unfavorize(ICoreViewObject coreViewObject)
        {
            await UpdateViewFavoriteAsync(coreViewObject, false);
            // The sync task is not awaited; Forget discards it, so Unfavorize returns once the
            // local update is stored.
            _syncManager.QueueSync(new SyncConfig(SyncType.SynchronizeAllViews, SyncScope.DataObjects,
                SyncTrigger.FavoriteChanged)).Forget();
        }

        private async Task UpdateViewFavoriteAsync(ICoreViewObject coreViewObject, bool newIsFavorite)
        {
            // The view is rebuilt from the core object rather than loaded, with an empty
            // RecordGuids array and only the id, name and kind fields set; the same shape serves
            // favorizing and unfavorizing.
            var viewObject = new ViewObject(coreViewObject.ObjectTypeName)
            {
                IsFavorite = newIsFavorite,
                RecordGuids = new GUID[] { }
            };
            viewObject.SetField(FieldNames.ViewObject.Viewid, coreViewObject.GGUID);
            viewObject.SetField(FieldNames.ViewObject.ViewName, coreViewObject.ViewName);
            viewObject.SetField(FieldNames.ViewObject.Viewkind, coreViewObject.ViewKind);
            await _localBackend.UpdateView(viewObject);
        }

        public async Task<IDictionary<GUID, FavorizationState>> GetFavorizationStatesAsync(
            ObjectTypeName objectTypeName)
        {
            // The backend's map from view GUID to state for one object type is returned as is,
            // without the error fallback used for a single state.
            return await _localBackend.GetFavoriteViewGuidStatePairs(objectTypeName);
        }
    }
}
