using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using LorleRix.Backend.Exceptions;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// This is the intermediate between the used Backend in the plugin and the two Backends/Repositories for online/offlinedatastore.
    /// It delegates to the given backends/repositories based on the OffLineMode of the client
    /// </summary>
    public partial class CombinedBackend : BackendInterceptor
    {
        /// <summary>
        /// Metadata reads go through the metadata loader repository in every mode, with the cached
        /// etag passed along.
        /// </summary>
        public override async Task<UserTagList> GetAllUserTags(string cachedEtag, CancellationToken? cancellationToken)
        {
            return await _metadataLoaderRepository.UserTags.GetAsync(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// With offline mode off, a lost connection reaches the caller as NoConnectionException;
        /// with it on, that exception alone is answered by checking the login locally, and any
        /// other failure still propagates.
        /// </summary>
        public override async Task CheckLogin(CancellationToken? cancellationToken)
        {
            if (OfflineModeEnabled == false)
            {
                //call checklogin online only if no offline mode is enabled
                await base.CheckLogin(cancellationToken);
            }
            else
            {
                //otherwise try to find out if we can even reach it - if not, check the login against the local backend
                try
                {
                    await base.CheckLogin(cancellationToken);
                }
                catch (NoConnectionException)
                {
                    await _localBackend.CheckLogin(cancellationToken);
                }
            }
        }

        public override async Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin, string fileExtension, bool createNewVersion,
            CancellationToken? cancellationToken)
        {
            // The server check-in runs first in both branches, so a failed check-in never reaches
            // the offline copy.
            if (OfflineModeEnabled)
            {
                await base.CheckinDocument(documentGuid, etag, fileToCheckin, fileExtension, createNewVersion, cancellationToken);
                // Update the offline copy, if the "0" file for editing is already available offline
                if (await _localBackend.HasOfflineFile(ObjectTypeNames.Document, documentGuid, "0"))
                {
                    await _localBackend.StoreOfflineFile(ObjectTypeNames.Document, documentGuid, "0", fileToCheckin);
                }
            }
            else
            {
                await base.CheckinDocument(documentGuid, etag, fileToCheckin, fileExtension, createNewVersion, cancellationToken);
            }
        }

        public override async Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed)
        {
            // Offline-capable creation applies only when offline editing is available and the
            // object type is editable under the sync configuration; every other case goes straight
            // to the server. Among the offline-capable cases, the server's
            // SyncReturnsCurrentMaxJournalId feature chooses between the online-backend path and
            // the sync path.
            return _availabilitySet.OfflineEditAvailable && _openSyncConfiguration.IsEditable(dataObject.ObjectTypeName) ?
                _serverFeatureSet.SyncReturnsCurrentMaxJournalId.IsAvailable ?
                    await CreateDataObjectUsingOnlineBackend(dataObject, tagAsRecentlyUsed) :
                    await CreateDataObjectUsingSync(dataObject, tagAsRecentlyUsed) :
                await base.CreateDataObject(dataObject, tagAsRecentlyUsed);
        }

        /// <summary>
        /// Tries the server first and falls back to the local backend only on
        /// NoConnectionException; other exceptions propagate.
        /// </summary>
        private async Task<DataObjectTag> CreateDataObjectUsingOnlineBackend(IDataObject dataObject, bool tagAsRecentlyUsed)
        {
            try
            {
                var tag = await base.CreateDataObject(dataObject, tagAsRecentlyUsed);
                // The server-issued GGUID is stored with the local record so both stores refer to
                // the same object. If this local store loses the connection, the catch below
                // creates the object a second time locally.
                await _localBackend.StoreCreatedDataObject(dataObject, tag.GGUID);

                return tag;
            }
            catch (NoConnectionException)
            {
                return await _localBackend.CreateDataObject(dataObject, tagAsRecentlyUsed);
            }
        }
    }
}
