/*
 * Routes data-object creation, deletion and file downloads between the online backend reached
 * through the base class and a local backend, depending on whether offline mode is enabled. With
 * offline mode off, each public override simply delegates to the base implementation. With it on,
 * a NoConnectionException from the online path falls back to the local backend, and an
 * OfflineNotFoundException from the local path falls back to the online one. Documents choose
 * which side to try first from pending uploads and a feature flag, while email attachments always
 * start locally.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using NoConnectionException = LorleRix.Backend.Exceptions.NoConnectionException;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Tagging;
using ObjectTypeName = LorleRix.DomainEntity.ObjectTypeName;

using DorvaLin.Core.Storage.Common.Backend.Exceptions;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    ///     This class provides access to the local backend while taking into account state changes
    ///     recorded by the synchronization module.
    /// </summary>
    public partial class CombinedBackend : BackendInterceptor
    {

        /// <summary>
        /// Stores the object locally first, then queues a push sync of data objects. If that
        /// succeeds, the tag is fetched again so the caller gets the state after queueing. If there
        /// is no connection, the tag from the local create is returned as is.
        /// </summary>
        private async Task<DataObjectTag> CreateDataObjectUsingSync(IDataObject dataObject,
            bool tagAsRecentlyUsed = true)
        {
            var tag = await _localBackend.CreateDataObject(dataObject, tagAsRecentlyUsed);
            try
            {
                //assuming, the data object has been created since the device is online
                await _synchronizationManager.QueueSync(new SyncConfig(SyncType.Push, SyncScope.DataObjects,
                    SyncTrigger.DataObjectSaved));
                // Reached only when queueing did not throw, so a failed push leaves the local tag
                // in place.
                tag = await GetDataObjectTagAsync(tag.ObjectTypeName, tag.GGUID);
            }
            catch (NoConnectionException) { }

            return tag;
        }

        public override async Task DeleteDataObject(IDataObject dataObject)
        {
            if (!OfflineModeEnabled)
            {
                await base.DeleteDataObject(dataObject);
            }
            else
            {
                // The connection error is kept so the fallback decision can be made after the try
                // block.
                Exception ex = null;

                try
                {
                    await base.DeleteDataObject(dataObject);
                    // After a successful online delete, the local copy is removed as well so the
                    // local store matches the online state.
                    await _localBackend.RemoveDataObject(dataObject.ObjectTypeName, dataObject.GGUID);
                }
                catch (NoConnectionException e)
                {
                    ex = e;
                }

                if (ex != null)
                {
                    if (_availabilitySet.OfflineEditAvailable)
                    {
                        // Without a connection, the delete is recorded in the local backend only
                        // when offline editing is available.
                        await _localBackend.DeleteDataObject(dataObject);
                    }
                    else
                    {
                        // Rethrows the original NoConnectionException with its original stack
                        // trace rather than wrapping it.
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    }
                }
            }
        }    

        public override async Task DownloadDataObjectImage(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile,
            int? maxWidth, int? maxHeight, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
            {
                await base.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
            }
            else
            {
                try
                {
                    await base.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
                }
                catch (NoConnectionException)
                {
                    // Only a missing connection triggers the local fallback; any other exception
                    // from the online download propagates unchanged.
                    await _localBackend.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
                }
            }
        }

        public override async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
            {
                await base.DownloadDocument(gguid, outputFile, cancellationToken);
            }
            else
            {
                // A pending local file update means the online copy may be outdated, so the local
                // file is preferred in that case.
                var hasPendingUpload = await _localBackend.HasPendingFileUpdate(ObjectTypeNames.Document, gguid, "0");

                //favour download of locally store documents in order to avoid possibly failed downloads
                if (hasPendingUpload || _featureSet.FavorOfflineStoredDocumentFiles.IsAvailable)
                {
                    await DownloadDocumentFromLocalDatabaseFirst(gguid, outputFile, cancellationToken);
                }
                else
                {
                    await DownloadDocumentFromOnlineBackendFirst(gguid, outputFile, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Tries the online backend first and reads the local copy only when there is no
        /// connection.
        /// </summary>
        private async Task DownloadDocumentFromOnlineBackendFirst(GUID gguid, ICrossPlatformFile outputFile,
    CancellationToken? cancellationToken = null)
        {
            try
            {
                await base.DownloadDocument(gguid, outputFile, cancellationToken);
            }
            catch (NoConnectionException)
            {
                await _localBackend.DownloadDocument(gguid, outputFile, cancellationToken);
            }
        }

        /// <summary>
        /// Tries the local copy first and goes online only when it is not stored locally.
        /// </summary>
        private async Task DownloadDocumentFromLocalDatabaseFirst(GUID gguid, ICrossPlatformFile outputFile,
            CancellationToken? cancellationToken = null)
        {
            try
            {
                await _localBackend.DownloadDocument(gguid, outputFile, cancellationToken);

            }
            catch (OfflineNotFoundException)
            {
                try
                { 
                    await base.DownloadDocument(gguid, outputFile, cancellationToken);
                }
                catch (NoConnectionException)
                {
                    // A missing connection is reported as OfflineNotFoundException, so the caller
                    // sees a single not-found error for the case where neither source could supply
                    // the file.
                    throw new OfflineNotFoundException();
                } 
            }
        }


        /// <summary>
        /// In offline mode, attachments are read locally first and fetched online only when absent.
        /// As with documents, a missing connection ends in OfflineNotFoundException.
        /// </summary>
        public override async Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
            {
                await base.DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
            }
            else
            {
                try
                {
                    await _localBackend.DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
                }
                catch (OfflineNotFoundException)
                {
                    try
                    {
                        await base.DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
                    }
                    catch (NoConnectionException)
                    {
                        throw new OfflineNotFoundException();
                    }
                }
            }
        }
    }
}
