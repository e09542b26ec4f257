using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.DSL.Base;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Backend
{
    //Necessary Methods are intercepted by this class
    //Method calls are delegated for all methods which dont need offlineness 
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        /// <summary>
        /// Every member in this part follows one pattern: check connectivity first, then hand the
        /// call unchanged to _onlineBackend. None of them touch local storage, so these operations
        /// cannot be queued offline.
        /// </summary>
        public async Task<DataObjectTag> ConvertDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, CancellationToken? cancellationToken)
        {
            // Runs before the await so an offline device fails synchronously inside the async
            // method; the returned task carries that failure and the server is never contacted.
            CheckOnlineStatus();
            return await _onlineBackend.ConvertDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                cancellationToken);
        }

        /// <summary>
        /// Takes no cancellation token, so once the online check passes the request cannot be
        /// cancelled from here.
        /// </summary>
        public async Task<DataObjectTag> CreateDataObject(IDataObject dataObject,
            bool tagAsRecentlyUsed)
        {
            CheckOnlineStatus();
            return await _onlineBackend.CreateDataObject(dataObject, tagAsRecentlyUsed);
        }

        public async Task CreateLink(LinkObject linkToCreate, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.CreateLink(linkToCreate, cancellationToken);
        }

        /// <summary>
        /// The returned GUID comes from the server; nothing is created locally if the online check
        /// or the call fails.
        /// </summary>
        public async Task<GUID> CreateRecurrentEvent(ObjectTypeName objectTypeName, IDataObject referenceEvent,
            IReadOnlyCollection<string> tags, IReadOnlyCollection<LinkObject> links,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.CreateRecurrentEvent(objectTypeName, referenceEvent, tags, links,
                cancellationToken);
        }

        public async Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.CreateSurvey(dataObjectGuid, surveyTemplateGuid, cancellationToken);
        }

        public async Task<DataObjectTag> CreateSyncDataObject(IDataObject syncDataObject,
            bool tagAsRecentlyUsed)
        {
            CheckOnlineStatus();
            return await _onlineBackend.CreateSyncDataObject(syncDataObject, tagAsRecentlyUsed);
        }

        /// <summary>
        /// The FailedGuidList is passed back as the server returned it, so a completed task does
        /// not mean every contact person was deactivated.
        /// </summary>
        public async Task<FailedGuidList> DeactivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.DeactivateContactPersons(companyGuid, cancellationToken);
        }

        public async Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid)
        {
            CheckOnlineStatus();
            await _onlineBackend.DeleteAddressFromDistributionList(distributionListGuid, addressGuid);
        }

        public async Task DeleteAddressImage(GUID guid, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.DeleteAddressImage(guid, cancellationToken);
        }

        public async Task DeleteDataObject(IDataObject dataObject)
        {
            CheckOnlineStatus();
            await _onlineBackend.DeleteDataObject(dataObject);
        }

        public async Task DeleteLink(LinkObject linkToDelete, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.DeleteLink(linkToDelete, cancellationToken);
        }

        public async Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.DeleteRecurrentEvent(objectTypeName, periodGuid, cancellationToken);
        }

        public async Task DiscardDocumentEdit(GUID documentGuid, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.DiscardDocumentEdit(documentGuid, cancellationToken);
        }

        /// <summary>
        /// outputFile is written by the online backend, not here; if the device is offline it is
        /// left untouched.
        /// </summary>
        public async Task DownloadDataObjectFile(ObjectTypeName objectTypeName, GUID gguid, ICrossPlatformFile outputFile,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.DownloadDataObjectFile(objectTypeName, gguid, outputFile, cancellationToken);
        }

        /// <summary>
        /// maxWidth and maxHeight are passed on as given, null included, with no range check at
        /// this layer.
        /// </summary>
        public async Task DownloadDataObjectImage(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile, int? maxWidth, int? maxHeight,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
        }
    }
}
