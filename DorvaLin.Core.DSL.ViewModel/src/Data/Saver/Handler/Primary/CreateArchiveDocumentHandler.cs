/*
 * Saves a new document by uploading its file stream, which creates the server object and yields
 * its GUID. It then loads that object's ETag and MaxJournalId into the saving object and drops the
 * stream. After a one-second delay through the cross dispatcher, it sends the remaining changes as
 * an update. Backend failures get a user-facing message attached and are rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
    public class CreateArchiveDocumentHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
    {
        private readonly IBackend _backend;
        private readonly IFeatureSet _featureSet;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IServerFeatureSet _serverFeatureSet;

        /// <summary>
        /// The upload is reported with a visible progress caption and may be cancelled by the user.
        /// </summary>
        public override bool VisualizeSavingProgress { get { return true; } }

        public override string ProgressCaption { get { return Strings.UploadInProgressUploadTitle; } }

        public override bool Cancelable { get { return true; } }

        public CreateArchiveDocumentHandler(IBackend backend, IFeatureSet featureSet, IAvailabilitySet availabilitySet, ICrossDispatcher crossDispatcher, IServerFeatureSet serverFeatureSet)
        {
            _backend = backend;
            _featureSet = featureSet;
            _availabilitySet = availabilitySet;
            _crossDispatcher = crossDispatcher;
            _serverFeatureSet = serverFeatureSet;
        }

        public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // Only new documents that carry a stream qualify, and only when deferred document
            // uploading is unavailable. When deferred uploading is available, this handler never
            // applies.
            return Task.FromResult(savingDataObject.IsNewDataObject && savingDataObject.ObjectTypeName == ObjectTypeNames.Document && savingDataObject.StreamProvider != null && !_featureSet.DeferredDocumentUploading.IsAvailable);
        }

        public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            return true;
        }

        public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            try
            {
                // First create a new document object on the server
                var initialObjectGuid = await CreateDataObjectByUploadingArchiveFile(savingDataObject, cancellationToken);

                // With no GUID from the upload, there is nothing to update, so the save yields a
                // null tag.
                if (initialObjectGuid == null)
                    return null;

                // Load metadata upon save
                await LoadSavingDataObjectMetadata(savingDataObject, initialObjectGuid, cancellationToken);

                // Finally we have to save current changes on the document object, e.g. setting attributes and values, etc...
                return await SaveDataObject(savingDataObject);
            }
            catch (RequestEntityTooLargeException exception)
            {
                // Each catch attaches a display message and uses a bare rethrow, which keeps the
                // original stack trace.
                exception.ErrorMessageToDisplay = Strings.ErrorMessageDocumentFileToLarge;
                throw;
            }
            catch (NoConnectionException exception)
            {
                exception.ErrorMessageToDisplay = Strings.ErrorMessageRequireInternetConnection;
                throw;
            }
            catch (BackendException exception)
            {
                // A BackendException not caught by the clauses above gets the generic import
                // failure message.
                exception.ErrorMessageToDisplay = Strings.ErrorMessageFileCouldNotBeImported;
                throw;
            }
        }

        private async Task<GUID> CreateDataObjectByUploadingArchiveFile(ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            var extension = StreamSavingHelpers.ResolveExtension(savingDataObject.StreamProvider);

            // For example, a stream with no extension sent to a server without support for the
            // empty extension header is uploaded as TXT. With that support, the empty extension is
            // sent as is.
            if (string.IsNullOrEmpty(extension))
                if (!_serverFeatureSet.SupportsEmptyFileExtensionHeader.IsAvailable)
                    extension = "TXT";

            return await _backend.UploadFile(savingDataObject.StreamProvider, extension, cancellationToken);
        }

        private async Task LoadSavingDataObjectMetadata(ISavingDataObject savingDataObject, GUID guid, CancellationToken? cancellationToken)
        {
            var dataObject = await _backend.GetDataObject(savingDataObject.ObjectTypeName, guid, false, _availabilitySet.IncludeMaxJournalIdAvailable, false, null, null, cancellationToken);

            // The saving object now points at the freshly created server object, carrying its
            // current ETag and journal id into the update.
            savingDataObject.ETag = dataObject.ETag;
            savingDataObject.SetGuid(guid);
            savingDataObject.MaxJournalId = dataObject.MaxJournalId;

            // Clearing the stream keeps it from being uploaded again. It also makes CanHandleAsync
            // false for this object, since that check requires a stream provider.
            savingDataObject.StreamProvider = null;
        }

        private async Task<DataObjectTag> SaveDataObject(ISavingDataObject savingDataObject)
        {
            await _crossDispatcher.DelayAsync(TimeSpan.FromSeconds(1));

            // Whether the object is tagged as recently used follows the TagAsRecentlyUsed feature.
            return await _backend.UpdateDataObject(savingDataObject, _featureSet.TagAsRecentlyUsed.IsAvailable);
        }
    }
}
