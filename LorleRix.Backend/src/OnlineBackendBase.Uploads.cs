/*
 * Each of the five operations here, a recurrent-event update and four uploads, packs its arguments
 * into a dedicated REST call object. That object then goes to the shared RunCallWithResultAsync or
 * RunCallWithoutResultAsync runner with the optional cancellation token. Calls that yield a GUID
 * use the result runner, while the address-image and synchronization uploads return only
 * completion.
 */
using VelreRa.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Recurrences;
using LorleRix.Backend.Rest.Calls.Synchronization;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Synchronization;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend
{
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <inheritdoc cref="IOnlineBackend.UpdateRecurrentEventAsync"/>
        public async Task<GUID> UpdateRecurrentEventAsync(
            ObjectTypeName objectTypeName,
            GUID periodGuid,
            IDataObject referenceEvent,
            IReadOnlyCollection<string> tagsToAssign,
            IReadOnlyCollection<string> tagsToUnassign,
            IReadOnlyCollection<LinkObject> linksToAssign,
            IReadOnlyCollection<LinkObject> linksToUnassign,
            RecurrentEventUpdateType updateType,
            CancellationToken? cancellationToken = null)
        {
            // The check comes before any call object is built, so on a server without recurrence
            // endpoints NotSupportedOnBackendException is thrown and nothing is sent.
            if (!ServerFeatureSet.RecurrenceEndpoints.IsAvailable)
                throw new NotSupportedOnBackendException();

            // Tag and link assignments and removals go in the same single call as the reference
            // event.
            return await RunCallWithResultAsync(
                new UpdateRecurrentEventRestCall(
                    objectTypeName,
                    periodGuid,
                    referenceEvent,
                    tagsToAssign,
                    tagsToUnassign,
                    linksToAssign,
                    linksToUnassign,
                    updateType),
                cancellationToken);
        }

        /// <inheritdoc cref="IOnlineBackend.UploadFileStreamAsync"/>
        public async Task<GUID> UploadFileStreamAsync(Stream streamToUpload,
            string fileExtension = ".jpg", CancellationToken? cancellationToken = null)
        {
            // Unlike the recurrence method, this passes ServerFeatureSet into the call object
            // rather than checking it here; the extension defaults to ".jpg".
            var call = new UploadFileStreamRestCall(ServerFeatureSet, streamToUpload, fileExtension);
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        /// <inheritdoc cref="IOnlineBackend.UploadFileAsync"/>
        public async Task<GUID>
            UploadFileAsync(IStreamProvider streamProvider, string fileExtension = ".jpg",
                CancellationToken? cancellationToken = null)
        {
            // Takes a stream provider instead of an open stream, but otherwise follows the same
            // path as UploadFileStreamAsync.
            var call = new UploadFileRestCall(ServerFeatureSet, streamProvider, fileExtension);
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        /// <inheritdoc cref="IOnlineBackend.UploadAddressImageAsync"/>
        public async Task UploadAddressImageAsync(GUID guid, IStreamProvider streamProvider,
            string mimeType, String eTagOfAddressRecord, CancellationToken? cancellationToken = null)
        {
            // The address record's ETag travels with the image in the call.
            var call = new UploadAddressImageRestCall(guid, streamProvider, mimeType, eTagOfAddressRecord);
            await RunCallWithoutResultAsync(call, cancellationToken);
        }

        /// <inheritdoc cref="IOnlineBackend.UploadChangesForSynchronizationAsync"/>
        public async Task UploadChangesForSynchronizationAsync(ISyncId syncId,
            IEnumerable<SyncChangeBase> changes, CancellationToken? cancellationToken)
        {
            // The cancellation token has no default value here, so callers must pass one
            // explicitly, even if it is null.
            var call = new UploadChangesForSynchronizationSynchronizationRestCall(syncId, changes);
            await RunCallWithoutResultAsync(call, cancellationToken);
        }
    }
}
