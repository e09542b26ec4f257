/*
 * Part of the OpenSync data object handler that records locally made changes and filters objects
 * as they are read. An offline change first looks up the object's current sync metadata. If that
 * metadata already marks a delete, the object is removed. Otherwise the metadata is rewritten as
 * an update with a serialized change delta, and any extra entries for the same object are cleared.
 * Linked object reads load the link targets, copy source fields onto them, filter them by query,
 * and then either add link fields or drop duplicates by GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Filtering;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <summary>
    /// DataObjectDatabaseHandler for the OpenSync database.
    /// </summary>
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase,
        Common.DatabaseHandler.IDataObjectDatabaseHandler
    {
        /// <summary>
        /// Removes the metadata entries of an object type.
        /// </summary>
        /// <param name="objectTypeName"></param>
        private async Task RemoveRecordsBaseOnObjectType(ObjectTypeName objectTypeName)
        {
            var database = await GetConnectionAsync();

            // All metadata rows whose Key equals this value, built from the object type, are
            // deleted in one call.
            var metadataKey = OpenSyncMetadata.SearchColumns(objectTypeName);

            await database.DeleteAsync<OpenSyncMetadata>(metadata => metadata.Key == metadataKey);
        }

        /// <summary>
        /// Handles an offline change of an object and inserts or updates an entry in the open sync database.
        /// </summary>
        /// <param name="dataObject"></param>
        public async Task HandleOfflineChange(IDataObject dataObject)
        {
            var currentDataObjectMetadata = await GetOpenSyncDataObjectForOfflineChange(dataObject);
            // A null lookup leaves nothing to update, so the change is not recorded.
            if (currentDataObjectMetadata == null)
            {
                return;
            }

            if (currentDataObjectMetadata.ChangeType == SyncOperationType.Delete)
            {
                //This can happend when an object was deleted on the server and the client updates too often and manages to load in less than the sync interval
                await RemoveDataObject(dataObject.GGUID, dataObject.ObjectTypeName);
                // Returning here stops the steps below from overwriting the Delete with an Update.
                return;
            }

            // The delta holds only identity and MaxJournalId, not field values.
            var changeDelta = new SyncDataObjectChangeDelta
            {
                Guid = dataObject.GGUID,
                MaxJournalId = dataObject.MaxJournalId,
                ObjectTypeName = dataObject.ObjectTypeName
            };

            // Any stored change type other than Delete becomes Update, and the new delta replaces
            // the stored one.
            currentDataObjectMetadata.ChangeType = SyncOperationType.Update;
            currentDataObjectMetadata.ChangeDelta = EntityJsonConverter.Serialize(changeDelta);

            var database = await GetConnectionAsync();
            await database.InsertOrReplaceAsync(currentDataObjectMetadata);

            // Runs only after the main entry is written, so the rewritten row is in place before
            // extra rows for the same type and GUID are cleared.
            await RemoveAdditionalDataObjectEntries(currentDataObjectMetadata.ObjectTypeName,
                currentDataObjectMetadata.Gguid);
        }

        private async Task<IEnumerable<IDataObject>> GetLinkedDataObjectListCommonAsync(
            IList<LinkResultObject> links,
            GUID sourceGuid,
            ObjectTypeName sourceObjectTypeName,
            Query query, bool includeUncommittedRecords, bool needsLinkAttributes)
        {
            // Empty links return at once, before any database access.
            if (!links.Any())
            {
                return Enumerable.Empty<IDataObject>();
            }

            var linkedDataObjectList = await GetLinkedDataObjects(links);

            // A failure loading the source or copying its fields is swallowed. If it fails partway
            // through the loop, some linked objects carry source fields and others do not.
            try
            {
                var sourceDataObject = await GetDataObject(sourceGuid, sourceObjectTypeName);

                foreach (var linkedDataObject in linkedDataObjectList)
                {
                    ExtendDataObjectWithSourceFields(linkedDataObject.DataObject, sourceDataObject);
                }
            }
            catch
            {
                /*Nothing do to here at the moment*/
            }

            // Filtering runs after the source fields are copied, so the query is evaluated against
            // the extended objects.
            linkedDataObjectList = await FilterLinkedDataObjectsAsync(linkedDataObjectList, query,
                includeUncommittedRecords);

            //Extend linked data objects
            if (needsLinkAttributes)
            {
                // Duplicates are kept here because each link is extended with its own link fields.
                // Two links to one object give two results.
                foreach (var linkedDataObject in linkedDataObjectList)
                {
                    ExtendDataObjectWithLinkFields(linkedDataObject);
                }

                return linkedDataObjectList.Select(linkedDataObject => linkedDataObject.DataObject);
            }

            // Without link fields, DistinctBy keeps the first object per GGUID. Two links to one
            // object give one result.
            return linkedDataObjectList
                .Select(linkedDataObject => linkedDataObject.DataObject)
                .DistinctBy(dataObject => dataObject.GGUID);
        }

        public async Task<List<IDataObject>> GetNewerDataObjectsForPullTask(
            IEnumerable<IDataObject> serverDataObjects, int serverMaxJournalId)
        {
            // Server objects are kept in input order unless the local copy has a newer
            // MaxJournalId.
            var dataObjectsToMerge = new List<IDataObject>();
            foreach (var dataObject in serverDataObjects)
            {
                var doesDatabaseDataObjectHaveNewerMaxJournal =
                    await DatabaseHasNewerMaxJournalId(dataObject, serverMaxJournalId);

                if (!doesDatabaseDataObjectHaveNewerMaxJournal)
                {
                    dataObjectsToMerge.Add(dataObject);
                }
            }

            return dataObjectsToMerge;
        }

        public async Task<IEnumerable<IDataObject>> GetFilteredDataObjects(
            ObjectTypeName objectTypeName, TeamFilter teamFilter,
            IEnumerable<IDataObject> dataObjectList)
        {
            // One evaluator is built per call. The Where is deferred, so Evaluate runs only when
            // the caller enumerates the result.
            var teamFilterEvaluator = await TeamFilterEvaluatorFactory.CreateAsync(objectTypeName, teamFilter);

            return dataObjectList
                .Where(dataObject => teamFilterEvaluator.Evaluate(dataObject));
        }
    }
}
