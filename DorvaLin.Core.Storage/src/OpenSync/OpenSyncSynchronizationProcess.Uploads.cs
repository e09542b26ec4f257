/*
 * Pushes locally recorded object changes and link changes to the online backend and downloads
 * email parts and record images into offline storage. It also stores a sync configuration. Each
 * helper works alone on the injected backend, database handlers and `_syncIdentifier`, and the
 * rest of the partial class calls them. In `UploadChangedLinks` the order matters: links are saved
 * online first and cleared from the local link table only afterwards. A rethrown backend failure
 * therefore skips the clearing, and the links stay queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;
using System.Threading.Tasks;

using VelreRa.Extensions;

using DorvaLin.Core.Base.Resource;


using DorvaLin.Core.Storage.Common;

using DorvaLin.Core.Storage.Common.Sync;

using DorvaLin.Core.Storage.OpenSync.Database.Model;


using LorleRix.Backend;
using LorleRix.Backend.Exceptions;

using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.OpenSync
{
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        private async Task UpdateEmailAsync(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            // Body and attachments run at the same time, and `WhenAll` waits for both; if either
            // one faults, the exception surfaces only after both have finished.
            await Task.WhenAll(
                UpdateEmailBodyAsync(dataObject, cancellationToken),
                UpdateEmailAttachmentsAsync(dataObject, cancellationToken));
        }

        private async Task UpdateImageAsync(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            // Without this server feature the method does nothing and no image file is written.
            if (_serverFeatureSet.LoadImageForDataObject.IsAvailable)
            {
                // The same pixel value is passed as both maximum width and maximum height, so the
                // image is bounded by a square derived from the catalog image size in points.
                int imageMaxDimensionPixels =
                    _deviceDependentSizeCalculator.ConvertPointsToPixels(Dimensions.ProductCatalogImageMaxSize);

                // The image is written to the record's offline "IMAGE" file.
                var imageFile = _offlineFileRepository.RecordFiles
                    .GetOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, "IMAGE");

                await ExecuteRecordFileDownloadAsync(
                    () => _onlineBackend.DownloadDataObjectImage(dataObject.ObjectTypeName, dataObject.GGUID, imageFile,
                        imageMaxDimensionPixels, imageMaxDimensionPixels, cancellationToken),
                    cancellationToken);
            }
        }

        private async Task UploadSyncChanges(IReadOnlyCollection<SyncChangeBase> syncChanges, CancellationToken? cancellationToken = null)
        {
            // With an empty collection the method neither calls the backend nor logs anything.
            if (syncChanges.Any())
            {
                await _onlineBackend.UploadChangesForSynchronization(_syncIdentifier, syncChanges, cancellationToken);

                Logger.Info("Uploaded data object changes: {0}", syncChanges.Count);
            }
        }

        private async Task UploadChangedLinks(IReadOnlyCollection<OpenSyncLink> changedLinks, CancellationToken? cancellationToken = null)
        {
            if (!changedLinks.Any())
                return;

            var linksToCreate = new List<LinkObject>();
            var linksToDelete = new List<LinkObject>();
            var linksUploaded = new List<OpenSyncLink>();

            foreach (var link in changedLinks)
            {
                // The stored direction value is converted first to the table's direction enum and
                // then to the backend's `LinkDirection`.
                LinkDirection direction = link.Direction.ToEnumValue<LinkTableDirection>().ToLinkDirection();
                LinkObject linkObject = new LinkObject(link.LeftObjectTypeName, link.LeftGuid, link.LeftRole,
                    link.RightObjectTypeName, link.RightGuid, link.RightRole, direction, link.Attribute);

                // A status other than these three falls through silently. That link is neither
                // created nor deleted but is still added to `linksUploaded` below.
                switch (link.OfflineStatus)
                {
                    case OpenSyncLinkStatus.Added:
                        linksToCreate.Add(linkObject);
                        break;
                    case OpenSyncLinkStatus.Deleted:
                        linksToDelete.Add(linkObject);
                        break;
                    case OpenSyncLinkStatus.Technical:
                        // can be ignored as it only has a technical purpose to sync related changes
                        break;
                }

                // Links will be cleared regardless of their state as it is known that they're up to date now
                linksUploaded.Add(link);
            }

            // A batch holding only technical links skips the backend call but is still cleared
            // locally at the end.
            if (linksToCreate.Any() || linksToDelete.Any())
            {
                try
                {
                    await _onlineBackend.SaveLinks(linksToCreate, linksToDelete);
                }
                catch (LinkSaveBackendException e)
                {
                    // if save fails because the exact link for deletion couldn't be found, this is actually expected
                    // because that link is also subject to the online sync process which can change or delete it
                    if (e.AllExceptions.Any(exception => !(exception is NotFoundException)))
                        throw;
                }

                // The counts are the requested ones, so they are logged even when not-found
                // failures for deletions were swallowed above.
                Logger.Info("Uploaded link changes: {0} created, {1} deleted", linksToCreate.Count, linksToDelete.Count);
            }

            // This line is reached only after a successful save or a save whose errors were all
            // not-found. Any other backend error is rethrown first and leaves the links in place
            // for a later upload.
            if (linksUploaded.Any())
                await _linkDatabaseHandler.ClearUploadedLinks(linksUploaded);
        }

        private async Task ExecuteFileOperations(DataObjectSyncOperation[] operations, CancellationToken? cancellationToken = null)
        {
            // The file update tasks built from the operations go to `BatchTasksAsync` with a batch
            // size of 8.
            await BatchTasksAsync(GetUpdateFileTasks(operations, cancellationToken), 8);
        }

        public async Task SaveSyncConfigurationAsync(ISyncConfiguration syncConfiguration = null)
        {
            // A null argument, which is also the default, stores nothing.
            if (syncConfiguration != null)
                await _syncDatabaseHandler.StoreSyncConfiguration(syncConfiguration);
        }
    }
}
