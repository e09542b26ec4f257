/*
 * Loads data objects linked to one or many source records: link rows are fetched through the link
 * handler, then passed to ExecuteGetLinkedDataObjectsQueryAsync, which returns the objects. The
 * batch overload handles sources one after another and keeps a set of target GUIDs across
 * iterations, so a target reached from several sources is loaded once. The file also reads a
 * comma-separated list of tracked column names from sync metadata, fetches the sync record for a
 * data object and stores the object first if the record is missing, and loads sync records for
 * many tags concurrently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <summary>
    /// Handler for managing the underlying database operations for an IDataObject entity.
    /// </summary>
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        /// <summary>
        /// Sources are awaited one at a time, not in parallel. For example, if sources A and B both
        /// link to target T, A's pass loads T and B's pass drops its link to T before querying.
        /// Link attributes are always requested here.
        /// </summary>
        public async Task<IDataObjectList> GetLinkedDataObjectsAsync(
            ObjectTypeName targetObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool includeUncommittedRecords)
        {
            List<IDataObject> batchLoadResults = new List<IDataObject>();
            HashSet<GUID> loadedTargetGuids = new HashSet<GUID>();

            foreach (GUID sourceGuid in sourceGuids)
            {
                // For a batch method we need to exclude ay linking records that would be potentially duplicated across multiple loads
                // i.e. each time we load a linked target record that was linked to another source record that was also loaded
                // the PK of the link will be different but the record is already loaded
                List<LinkResultObject> linkResults = (await _linkDatabaseHandler.LoadLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions))
                    .Where(linkResult => !loadedTargetGuids.Contains(linkResult.Target.Guid))
                    .ToList();

                // The set is updated before the query, so every later source sees these targets as
                // already loaded.
                loadedTargetGuids.AddRange(linkResults.Select(linkResult => linkResult.Target.Guid));

                IEnumerable<IDataObject> results = await ExecuteGetLinkedDataObjectsQueryAsync(
                    sourceObjectTypeName, sourceGuid, linkResults, query, includeUncommittedRecords, needsLinkAttributes: true);

                batchLoadResults.AddRange(results);
            }

            return new DataObjectList(batchLoadResults);
        }

        /// <summary>
        /// Single-source variant with no duplicate filtering; needsLinkAttributes is passed through
        /// as given.
        /// </summary>
        public async Task<IDataObjectList> GetLinkedDataObjectsAsync(
            ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            Query query, bool includeUncommittedRecords, bool needsLinkAttributes)
        {
            List<LinkResultObject> linkResults =
                (await _linkDatabaseHandler.LoadLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions)).ToList();

            IEnumerable<IDataObject> results = await ExecuteGetLinkedDataObjectsQueryAsync(
                 sourceObjectTypeName, sourceGuid, linkResults, query, includeUncommittedRecords, needsLinkAttributes);

            return new DataObjectList(results);
        }

        public async Task<IReadOnlyCollection<FieldName>> LoadTrackingColumns(ObjectTypeName objectTypeName)
        {
            IDatabaseConnection connection = await GetConnectionAsync();

            // The metadata row is looked up by a key built from the object type name.
            var key = OpenSyncMetadata.SearchColumns((string)objectTypeName);

            OpenSyncMetadata result = await connection.QueryFirstOrDefaultAsync<OpenSyncMetadata>(
                metadata => metadata.Key == key);

            // A missing row or a null value gives an empty array. Otherwise the value is split on
            // commas with no trimming, so "A,B" gives two field names.
            return result?.Value == null
                ? Array.Empty<FieldName>()
                : result.Value.Split(',').Select(column => new FieldName(column)).ToArray();
        }

        public async Task<OpenSyncDataObject> GetOrStoreOpenSyncDataObject(IDataObject dataObject)
        {
            var openSyncDataObject = await GetOpenSyncDataObject((GUID)dataObject.GGUID, dataObject.ObjectTypeName);
            if (openSyncDataObject == null)
            {
                // A data object with no MaxJournalId is not stored, and null is returned.
                if (dataObject.MaxJournalId == null)
                {
                    return null;
                }

                await StoreDataObject(dataObject);

                // After storing, the record is read back so the caller gets it as held in the
                // database.
                openSyncDataObject = await GetOpenSyncDataObject((GUID)dataObject.GGUID, dataObject.ObjectTypeName);
            }

            return openSyncDataObject;
        }

        public async Task<IReadOnlyList<OpenSyncDataObject>> LoadOpenSyncDataObjects(ICollection<DataObjectTag> tags)
        {
            // Each task writes only to its own index, so results keep tag order without locking
            // while the lookups run concurrently.
            OpenSyncDataObject[] dataObjects = new OpenSyncDataObject[tags.Count];

            await Task.WhenAll(tags.Select(async (tag, index) =>
            {
                dataObjects[index] = await GetOpenSyncDataObject(tag.GGUID, tag.ObjectTypeName);
            }));

            // Tags with no sync record are dropped, so the result can be shorter than tags and its
            // positions may not match the tags' positions.
            return dataObjects.Where(dataObject => dataObject != null).ToList();
        }
    }
}
