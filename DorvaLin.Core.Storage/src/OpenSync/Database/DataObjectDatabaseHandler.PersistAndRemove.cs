/*
 * Updates and deletes locally stored sync data objects for one partial handler class.
 * RefreshDependentDataObjects refreshes each dependent object using the parent's MaxJournalId. It
 * then rewrites the stored children of that parent with a delta-refresh change.
 * PersistDataObjectAsync and RemoveDataObjectsAsync delete OpenSyncDataObject rows first and their
 * additional entries second. RemoveDataObjectAsync clears only the search entry and file info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase,
        IDataObjectDatabaseHandler
    {
        public async Task RefreshDependentDataObjects(IDataObject parentDataObject,
            IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects)
        {
            var connection = await GetConnectionAsync();
            foreach (var dependentDataObjectList in dependentDataObjects)
            {
                var dependentObjectTypeName = dependentDataObjectList.Key;
                foreach (var dependentDataObject in dependentDataObjectList.Value.Objects)
                {
                    // The parent's journal id is copied onto each dependent before the refresh, so
                    // the refresh works against the parent's journal position.
                    dependentDataObject.MaxJournalId = parentDataObject.MaxJournalId;
                    await RefreshDataObjectAsync(dependentDataObject, true, true);
                }

                // Converted once outside the query so the predicate compares against a plain
                // captured string.
                var dependentObjectTypeNameString = (string) dependentObjectTypeName;

                // Selects the stored rows of this dependent type that belong to the parent and
                // whose ChangeType is not 4.
                var changedDependentDataObjects = await connection.QueryAsync<OpenSyncDataObject>(
                    dataObject =>
                        (dataObject.ObjectTypeName == dependentObjectTypeNameString)
                        && (dataObject.ParentGuid == parentDataObject.GGUID)
                        && ((int) dataObject.ChangeType != 4));

                foreach (var dataObject in changedDependentDataObjects)
                {
                    SetChangeDeltaRefresh((ObjectTypeName) dataObject.ObjectTypeName, (GUID) dataObject.Gguid,
                        parentDataObject.MaxJournalId, dataObject);

                    // Replaces the existing row, so the delta set by SetChangeDeltaRefresh is
                    // persisted in place.
                    await connection.InsertOrReplaceAsync(dataObject);
                }
            }
        }

        public async Task RemoveDataObjectAsync(string objectTypeName, string gguid)
        {
            // Only the search entry and file info are removed here; the OpenSyncDataObject row
            // itself stays.
            await RemoveSearchEntry(objectTypeName, gguid);
            await RemoveFileInfo((ObjectTypeName) objectTypeName, (GUID) gguid);
        }

        public async Task PersistDataObjectAsync(GUID gguid, ObjectTypeName objectTypeName)
        {
            var connection = await GetConnectionAsync();

            var gguidString = gguid.ToString();
            var objectTypeNameString = objectTypeName.ToString();

            await connection.DeleteAsync<OpenSyncDataObject>(
                dataObject => ((dataObject.ObjectTypeName == objectTypeNameString) &&
                        (dataObject.Gguid == gguidString)));

            // Runs only after the row delete has completed.
            await RemoveAdditionalDataObjectEntries(objectTypeNameString, gguidString);
        }

        public async Task RemoveDataObjectsAsync(IEnumerable<DataObjectTag> dataObjectTags)
        {
            // Materialized because the tags are enumerated twice, once for the row deletes and
            // once for the additional entries.
            var dataObjectTagList = dataObjectTags.ToList();
            var connection = await GetConnectionAsync();

            // Lazy projection, so the objects are created while the transaction loops over them.
            var dataObjects = dataObjectTagList.Select(tag =>
                new OpenSyncDataObject
                {
                    Gguid = (string) tag.GGUID,
                    ObjectTypeName = (string) tag.ObjectTypeName
                });

            // All row deletes commit or fail together; the additional entries are removed
            // afterwards, outside this transaction.
            await connection.RunInTransactionAsync(_ =>
            {
                foreach (var dataObject in dataObjects)
                {
                    // Copied to locals so the delete predicate captures plain strings.
                    var objectTypeName = dataObject.ObjectTypeName;
                    var gguid = dataObject.Gguid;
                    _.Delete<OpenSyncDataObject>(row => row.ObjectTypeName == objectTypeName && row.Gguid == gguid);
                }
            });

            foreach (var dataObjectTag in dataObjectTagList)
            {
                await RemoveAdditionalDataObjectEntries((string)dataObjectTag.ObjectTypeName,
                    (string)dataObjectTag.GGUID);
            }
        }
    }
}
