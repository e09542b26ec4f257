using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.OpenSync
{
    /// <summary>
    /// The OpenSync synchronization process.
    /// </summary>
    public sealed partial class OpenSyncSynchronizationProcess : IOpenSyncSynchronizationProcess
    {
        /// <summary>
        /// Starts the synchronization if established.
        /// </summary>
        /// <param name="initialSync">
        /// The initial sync.
        /// </param>
        /// <param name="syncType">
        /// The sync type.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/> that contains a setup synchronization.
        /// </returns>
        /// <exception cref="SyncIdNotFoundException">
        /// If the synchronization failed cause invalid id.
        /// </exception>
        private async Task<ISyncConfiguration> StartOrInitializeSyncIfEstablished(
            bool initialSync,
            SyncType syncType,
            CancellationToken? cancellationToken)
        {
            ISyncConfiguration syncConfiguration;
            // An initial sync creates the session on the server; any later sync starts the session
            // that already exists for the stored identifier.
            if (initialSync)
            {
                syncConfiguration = await this._onlineBackend
                    .InitializeSynchronization(this._syncIdentifier, syncType, cancellationToken).ConfigureAwait(false);
                Logger.Info("Synchronization created, ID: {0}", this._syncIdentifier.Id);
            }
            else
            {
                try
                {
                    syncConfiguration = await this._onlineBackend.StartSynchronization(this._syncIdentifier, syncType, cancellationToken)
                        .ConfigureAwait(false);
                    Logger.Info("Synchronization started, ID: {0}", this._syncIdentifier.Id);
                }
                catch (NotFoundException exception)
                {
                    Logger.Error("Synchronization failed, ID: " + this._syncIdentifier.Id, exception);
                    throw new SyncIdNotFoundException(Strings.NotificationOfflineDisabledByInvalidLocalData, exception);
                }
            }

            // The configuration is stored for both the initialized and the started session before
            // it is returned.
            await this.UpdateSyncConfiguration(syncConfiguration).ConfigureAwait(false);
            return syncConfiguration;
        }

        /// <summary>
        /// The start synchronization.
        /// </summary>
        /// <param name="syncType">
        /// The sync type.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>
        /// </returns>
        public async Task<bool> StartSynchronization(SyncType syncType, CancellationToken? cancellationToken)
        {
            // All synchronizations through this method are serialized by the lock; a second call
            // waits until the running one has finished.
            await this._syncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                return await this.DoSync(syncType, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // The lock is released in finally so that a failed or cancelled sync does not
                // block every later sync.
                this._syncLock.Release();
            }
        }

        /// <summary>
        /// The execute operations async.
        /// </summary>
        /// <param name="syncConfiguration">
        /// The sync configuration.
        /// </param>
        /// <param name="operations">
        /// The operations.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        internal async Task<IEnumerable<SyncResult>> ExecuteOperationsAsync(
            ISyncConfiguration syncConfiguration,
            IEnumerable<SyncOperationBase> operations,
            CancellationToken? cancellationToken)
        {
            var result = new List<SyncResult>();
            // LinkForward operations are grouped under the Create key, so they run through the
            // same create/update path and count as creates; no group key is ever LinkForward, so
            // the LinkForward case label below is never reached.
            var operationGroups = operations.GroupBy(
                operation => operation.OperationType == SyncOperationType.LinkForward
                    ? SyncOperationType.Create
                    : operation.OperationType);
            // Groups are executed one after another, in the order their keys first appear in the
            // operations sequence, and each group is awaited before the next starts.
            foreach (var operationGroup in operationGroups)
            {
                // The group is materialized once so the same array is passed to the executor and
                // used for the counter; enumerating the group twice would not be needed.
                var syncOperations = operationGroup.ToArray();
                switch (operationGroup.Key)
                {
                    case SyncOperationType.LinkForward:
                    case SyncOperationType.Create:
                    case SyncOperationType.Update:
                        result.AddRange(
                            await this.ExecuteCreateAndUpdateOperations(
                                syncConfiguration,
                                syncOperations,
                                cancellationToken).ConfigureAwait(false));
                        // Counters are only increased after the group's executor returns, so a
                        // failing group leaves its counter unchanged.
                        this._createUpdateOperationsCount += syncOperations.Length;
                        break;
                    case SyncOperationType.Delete:
                        result.AddRange(await this.ExecuteDeleteOperations(syncOperations).ConfigureAwait(false));
                        this._deleteOperationsCount += syncOperations.Length;
                        break;
                    case SyncOperationType.Acknowledge:
                        // Acknowledge operations add nothing to the returned results; they are
                        // only counted.
                        await this.ExecuteAcknowledges(syncOperations).ConfigureAwait(false);
                        this._acknowledgeOperationsCount += syncOperations.Length;
                        break;
                    // Operation types other than Create, Update, LinkForward, Delete and Acknowledge are
                    // skipped without a result and without being counted.
                    default:
                        // non handled cases
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Executes the download of an online record file locally.
        /// </summary>
        /// <param name="dataObject">
        /// The data object.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task" />.
        /// </returns>
        internal async Task DownloadRecordFile(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            // The record document is always stored under the file id "0", and it is downloaded
            // every time, whether or not a local copy already exists.
            var documentFile = this._offlineFileRepository.RecordFiles.GetOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, "0");
            await this.ExecuteRecordFileDownloadAsync(
                async () => await this._onlineBackend.DownloadDocument(dataObject.GGUID, documentFile, cancellationToken)
                    .ConfigureAwait(false),
                cancellationToken).ConfigureAwait(false);

            // Invalidation runs after the download has finished, so the read-only copy is
            // refreshed from the newly written file.
            await this._documentFileRepository.InvalidateReadOnlyFile(dataObject.GGUID).ConfigureAwait(false);
        }

        /// <summary>
        /// Determines if is necessary to download an online email attachment.
        /// </summary>
        /// <param name="dataObject">
        /// The data object.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task" />.
        /// </returns>
        internal async Task DownloadEmailAttachmentsIfNecessary(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            // A null or false HasAttachments field means no attachments are downloaded.
            if (dataObject.GetField<bool?>(FieldNames.EMail.HasAttachments) == true)
            {
                var fileInfoList = await this._databaseHandler.GetFileInfoList(dataObject.ObjectTypeName, dataObject.GGUID)
                    .ConfigureAwait(false);
                // Attachment information is fetched online only when none is stored locally; once
                // stored, the local list is reused on later calls.
                if (!fileInfoList.Any())
                {
                    // Online Verbindung holen
                    fileInfoList = await this._onlineBackend.GetEmailAttachmentInformation(dataObject.GGUID).ConfigureAwait(false);
                    await this._databaseHandler.StoreFileInfoList(dataObject.ObjectTypeName, dataObject.GGUID, fileInfoList)
                        .ConfigureAwait(false);
                }

                var downloadTasks = new List<Task>();
                foreach (var fileInfo in fileInfoList)
                {
                    // Each attachment is stored under its own file info id, next to the body
                    // ("BODY") and document ("0") files of the same record.
                    var attachmentFile = this._offlineFileRepository.RecordFiles.GetOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, fileInfo.Id);

                    // Attachments that already exist locally are not downloaded again.
                    if (!await attachmentFile.ExistsAsync().ConfigureAwait(false))
                    {
                        downloadTasks.Add(
                            this.ExecuteRecordFileDownloadAsync(
                                async () => await this._onlineBackend.DownloadEmailAttachment(
                                            dataObject.GGUID,
                                            fileInfo.Id,
                                            attachmentFile,
                                            cancellationToken)
                                    .ConfigureAwait(false),
                                cancellationToken));
                    }
                }

                // Missing attachments are downloaded in parallel; WhenAll completes only when all
                // have finished and rethrows any download failure. With an empty list it completes
                // at once.
                await Task.WhenAll(downloadTasks).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Executes the individual download of an online email body.
        /// </summary>
        /// <param name="dataObject">
        /// The data object.
        /// </param>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.Threading.Tasks.Task" />.
        /// </returns>
        internal async Task DownloadEmailBodyIfNecessary(IDataObject dataObject, CancellationToken? cancellationToken)
        {
            var bodyFile = this._offlineFileRepository.RecordFiles.GetOfflineFile(dataObject.ObjectTypeName, dataObject.GGUID, "BODY");
            // The e-mail body is downloaded only once; an existing local body file is kept as it
            // is.
            if (!await bodyFile.ExistsAsync().ConfigureAwait(false))
            {
                await this.ExecuteRecordFileDownloadAsync(
                    async () =>
                    {
                        using (var body = await this._onlineBackend.GetEmailBody(dataObject.GGUID, cancellationToken).ConfigureAwait(false))
                        {
                            await bodyFile.WriteStreamAsync(body.Stream, cancellationToken).ConfigureAwait(false);
                        }
                    },
                    cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
