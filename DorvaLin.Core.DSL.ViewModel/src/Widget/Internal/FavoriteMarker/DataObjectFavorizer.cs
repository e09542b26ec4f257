/*
 * Marks data objects as favorites or clears that mark, keeping the local backend and
 * synchronization in step. Favorize and Unfavorize both go through SaveIsFavorite. It picks one of
 * two paths from the server's OpenSyncOffline feature: one updates the local record and then
 * queues sync runs, the other either updates the local record or hard-deletes it. For documents,
 * an archive file is downloaded and stored offline before the mark is saved, and unfavorizing
 * removes the object's offline files afterwards. The state queries read straight from the local
 * backend.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.Storage.LegacySync;
using DorvaLin.Core.Storage.OpenSync;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

    public class DataObjectFavorizer : IDataObjectFavorizer
    {
        #region Fields

        /// <summary>
        /// Used only by Favorize, to fetch and download document files.
        /// </summary>
        private readonly IDocumentFileService _documentFileService;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IWindowManager _windowManager;
        private readonly ILocalBackend _localBackend;
        /// <summary>
        /// Supplies the object types checked by IsTimeFrameType, which decides whether an
        /// unfavorized object is kept or deleted on the non-sync path.
        /// </summary>
        private readonly ITimeFrameSyncInfoProvider _syncInfoProvider;
        private readonly ISynchronizationManager _synchronizationManager;

        #endregion
        #region Constructor

        /// <summary>
        /// Stores each dependency as given; no argument is checked for null here.
        /// </summary>
        public DataObjectFavorizer(
            IDocumentFileService documentFileService,
            ILocalBackend localBackend,
            IServerFeatureSet serverFeatureSet,
            IWindowManager windowManager,
            ITimeFrameSyncInfoProvider timeFrameSync,
            ISynchronizationManager synchronizationManager)
        {
            _documentFileService = documentFileService;
            _localBackend = localBackend;
            _serverFeatureSet = serverFeatureSet;
            _windowManager = windowManager;
            _syncInfoProvider = timeFrameSync;
            _synchronizationManager = synchronizationManager;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns NotFavorized when the local backend throws, so callers never see a BackendException
        /// here.
        /// </summary>
        public async Task<FavorizationState> GetFavorizationStateAsync(ICoreDataObject favorizableObject)
        {
            try
            {
                return await _localBackend.GetDataObjectFavorizationState(
                    favorizableObject.ObjectTypeName, favorizableObject.GGUID);
            }
            catch (BackendException)
            {
                return FavorizationState.NotFavorized;
            }
        }

        public async Task<bool> Favorize(ICoreDataObject dataObject)
        {
            // Only documents need file handling; every other type goes straight to saving the
            // flag.
            if (dataObject.ObjectTypeName == ObjectTypeNames.Document)
            {
                var documentFile = await _documentFileService.GetReadOnlyFileAsync(dataObject);
                // With no file to work with, the object is not marked, and the caller sees false.
                if (documentFile == null)
                {
                    return false;
                }

                // If document is an archive file, we have to download it first
                if (documentFile.IsArchiveFile)
                {
                    await _documentFileService.DownloadWithProgressAsync(documentFile);
                    // The download state is read from the same documentFile instance after the
                    // await, so the failure shows up only through that object.
                    if (documentFile.DownloadState == DocumentFileDownloadState.Failed)
                    {
                        return false;
                    }

                    await _localBackend.StoreOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, "0",
                        documentFile.File);
                }
            }

            // Reached for non-documents, for non-archive documents, and for archive documents
            // whose download did not fail; the result is true even if the save path swallows an
            // exception.
            await SaveIsFavorite(dataObject, true);
            return true;
        }

        private async Task SaveIsFavorite(ICoreDataObject dataObject, bool isFavorite)
        {
            // When the feature is available, the path that also queues sync runs is used;
            // otherwise the record is only changed locally.
            if (_serverFeatureSet.OpenSyncOffline.IsAvailable)
            {
                // Offline support is enabled, call the backend directly
                await UpdateStateOnline(dataObject, isFavorite);
            }
            else
            {
                await UpdateStateOffline(dataObject, isFavorite);
            }
        }

        private async Task UpdateStateOffline(ICoreDataObject coreDataObject, bool isFavorite)
        {
            var savingDataObject = new SavingDataObject(coreDataObject.WrappedDataObject)
            {
                IsFavorite = isFavorite
            };

            // Favorites and time-frame types keep their local record with the new flag; any other
            // unfavorized object is removed.
            if (isFavorite || IsTimeFrameType(savingDataObject))
            {
                savingDataObject.MaxJournalId = -1;
                await _localBackend.UpdateDataObject(savingDataObject, false);
            }
            else
            {
                // Hard delete in local storage
                await _localBackend.RemoveDataObject(savingDataObject.ObjectTypeName,
                    (GUID)savingDataObject.GGUID);
                // The early return skips the in-memory flag update below, so the wrapped object
                // keeps its old IsFavorite after a hard delete.
                return;
            }

            // An object being edited keeps its in-memory flag untouched; only the stored record
            // changes.
            if (!coreDataObject.IsEditingObject)
            {
                coreDataObject.WrappedDataObject.IsFavorite = isFavorite;
            }
        }

        private bool IsTimeFrameType(ISavingDataObject savingDataObject)
        {
            // A plain membership test against the provider's current list, so the result can
            // change as that list changes.
            return _syncInfoProvider.GetActiveObjectTypes().Contains(savingDataObject.ObjectTypeName);
        }

        private async Task UpdateStateOnline(ICoreDataObject coreDataObject, bool isFavorite)
        {
            try
            {
                SavingDataObject savingDataObject = new SavingDataObject(coreDataObject.WrappedDataObject);
                savingDataObject.IsFavorite = isFavorite;

                // Waits for any running sync before writing, so the local update is not made while
                // a sync is still in progress.
                await _synchronizationManager.WhenFinishedAsync();
                await _localBackend.UpdateDataObject(savingDataObject, false);

                // The push is awaited and the pull below is not, so this method can return while
                // the pull is still queued or running.
                await
                    _synchronizationManager
                        .QueueSync(new SyncConfig(
                            SyncType.Push,
                            SyncScope.DataObjects,
                            SyncTrigger.FavoriteChanged));

                _synchronizationManager
                    .QueueSync(new SyncConfig(
                        SyncType.Pull,
                        SyncScope.DataObjects,
                        SyncTrigger.FavoriteChanged))
                    .Forget();

                // Runs only if nothing above threw; on NoConnectionException the in-memory flag
                // stays as it was.
                if (!coreDataObject.IsEditingObject)
                {
                    coreDataObject.WrappedDataObject.IsFavorite = isFavorite;
                }
            }
            catch (NoConnectionException)
            {
                //Do nothing here!
            }
            catch (SyncIdNotFoundException)
            {
                // Silently catch to allow favorizing (UI) and show dialog offline disabled!
                await
                    _windowManager.ShowDialogAsync(
                        Strings.ErrorTitle,
                        Strings.NotificationOfflineDisabledByInvalidLocalData);
            }
        }

        public async Task Unfavorize(ICoreDataObject dataObject)
        {
            // Files are removed only after the flag is saved; if saving throws, the offline files
            // stay.
            await SaveIsFavorite(dataObject, false);

            // Then, delete all local files (which are then obsolete)
            await _localBackend.RemoveOfflineFiles(
                dataObject.ObjectTypeName,
                dataObject.GGUID);
        }

        public async Task<IDictionary<GUID, FavorizationState>> GetFavorizationStatesAsync(
            ObjectTypeName objectTypeName)
        {
            // The backend's dictionary is returned as is, keyed by object GUID.
            return await _localBackend.GetFavoriteDataRecordGuids(objectTypeName);
        }

        #endregion
    }
}
