/*
 * Persists data objects and their file metadata in the local sync database for offline use.
 * Creation writes an object under a given id. Offline edits are stored as change deltas and merged
 * into any pending delta, so one row carries the accumulated change and a snapshot of the content
 * from before the first unsynced edit. An object's file info rows are replaced as a whole, and
 * pending uploads are queued as separate rows. Bulk inserts first call KeepFavoriteInformation
 * and, when a list journal id is given, filter the objects before writing.
 */
namespace DorvaLin.Core.Storage.OpenSync.Database
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using VelreRa.Extensions;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;


    using DorvaLin.Core.Storage.Common.DatabaseHandler;
    using DorvaLin.Core.Storage.Databases;
    using DorvaLin.Core.Storage.OpenSync.Database.Model;

    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Synchronization;

    using Common = DorvaLin.Core.Storage.Common;

    public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
    {
        private async Task CreateDataObjectWithGuid(IDataObject dataObject, GUID gguid)
        {
            // Uses _dataObjectContractResolver; the offline update path below serializes with
            // _dataObjectDeltaContractResolver instead.
            await this.CreateDataObjectWithGuid(dataObject, gguid, this._dataObjectContractResolver);
        }

        private async Task CreateOfflineSaveableDataObjectWithGuid(IDataObject dataObject, GUID gguid)
        {
            // The record is stored under the given id.
            dataObject.SetField(FieldNames.Gguid, gguid.ToString());
            // The Gguid field is set before conversion, so the created row carries that id.
            OpenSyncDataObject createdDataObject = this._dataObjectUtil.CreateOpenSyncDataObject(dataObject);
            await this.InsertOrReplaceDataObject(dataObject, createdDataObject);
        }

        public async Task PlaceFileInPendingUploadsList(
            GUID gguid, ObjectTypeName objectTypeName, string fileId, string extension)
        {
            IDatabaseConnection databaseConnection = await this.GetConnectionAsync();
            await databaseConnection.InsertAsync(
                OpenSyncFileInfo.CreatePendingUpload(objectTypeName, gguid, fileId, extension));
        }

        public async Task KeepFileInfoListInSync(DataObjectFileInfoList fileInfoList, ObjectTypeName objectTypeName, GUID gguid)
        {
            IDatabaseConnection connection = await this.GetConnectionAsync();

            string objectTypeNameString = objectTypeName.ToString();
            string gguidString = gguid.ToString();

            // Deleting every row for this object first removes entries missing from the new list;
            // an empty list leaves no file rows for the object. The columns are compared as
            // strings, so both ids are converted above.
            await connection.DeleteAsync<OpenSyncFileInfo>(
                row => row.Gguid == gguidString && row.ObjectTypeName == objectTypeNameString);

            await connection.InsertOrReplaceAllAsync(
                fileInfoList
                    .Select(
                        file => OpenSyncFileInfo.CreateExisting(objectTypeName, gguid, file)));
        }

        private async Task UpdateOfflineSaveableDataObject(IDataObject dataObject)
        {
            // The assertion runs before anything is written, so a rejected object leaves the
            // database untouched.
            this.AssertOfflineSaveableDataObject(dataObject);
            await this.UpdateDataObject(dataObject, this._dataObjectDeltaContractResolver);
        }

        private async Task RegisterCustomChangeDeltaForDataObject(
            IDataObject dataObject, IContractResolver changeDeltaContractResolver)
        {
            OpenSyncDataObject existingDataObject = await this.GetOpenSyncDataObjectForOfflineChange(dataObject);
            // With no stored row there is no baseline to diff against, so the edit is silently not
            // recorded.
            if (existingDataObject == null)
            {
                return;
            }

            var changedDataObject = new OpenSyncDataObject();
            this._dataObjectUtil.InitializeOpenSyncDataObject(dataObject, changedDataObject);
            changedDataObject.ChangeDelta =
                Common.EntityJsonConverter.Serialize<IDataObject>(dataObject, changeDeltaContractResolver);

            // An in-progress favorization survives only while the object is still a favorite;
            // unfavoriting, or any other prior state, takes the value derived from IsFavorite.
            if (existingDataObject.FavorizationState == Common.FavorizationState.FavorizationInProgress
                && dataObject.IsFavorite)
            {
                changedDataObject.FavorizationState = Common.FavorizationState.FavorizationInProgress;
            }
            else
            {
                changedDataObject.FavorizationState =
                    Common.FavorizationStateUtils.ToFavorizationState(dataObject.IsFavorite);
            }

            // A pending Create stays Create so the object is still sent as new; any other prior
            // state, None included, becomes Update.
            changedDataObject.ChangeType = existingDataObject.ChangeType == SyncOperationType.Create
                ? SyncOperationType.Create
                : SyncOperationType.Update;
            SetLastUsed(changedDataObject);

            // With no pending change, the current content becomes the baseline. Otherwise the
            // earlier baseline is kept, so OriginalContent always reflects the state before the
            // first unsynced edit.
            if (existingDataObject.ChangeType == SyncOperationType.None)
            {
                changedDataObject.OriginalContent = existingDataObject.Content;
            }
            else
            {
                changedDataObject.OriginalContent = existingDataObject.OriginalContent;

                // Both deltas are parsed so the new one can be merged into the pending one instead
                // of replacing it.
                SyncDataObjectChangeDelta existingChangeDelta =
                    Common.EntityJsonConverter.Deserialize<SyncDataObjectChangeDelta>(existingDataObject.ChangeDelta);
                SyncDataObjectChangeDelta newChangeDelta =
                    Common.EntityJsonConverter.Deserialize<SyncDataObjectChangeDelta>(changedDataObject.ChangeDelta);

                IDictionary<string, object> newFields = newChangeDelta.Fields;
                if (newFields != null)
                {
                    IDictionary<string, object> existingFields = existingChangeDelta.Fields;
                    if (existingFields == null)
                    {
                        existingChangeDelta.Fields = newChangeDelta.Fields;
                    }
                    else
                    {
                        // New values overwrite same-named keys and other keys are kept, e.g.
                        // pending {a:1, b:2} plus new {b:3} gives {a:1, b:3}.
                        foreach (KeyValuePair<string, object> field in newFields)
                        {
                            existingFields[field.Key] = field.Value;
                        }
                    }
                }

                // Nullable flags replace the pending value only when set, so an edit that leaves
                // them null keeps the earlier pending change.
                if (newChangeDelta.IsFavorite.HasValue)
                {
                    existingChangeDelta.IsFavorite = newChangeDelta.IsFavorite;
                }

                if (newChangeDelta.ForeignEditPermission.HasValue)
                {
                    existingChangeDelta.ForeignEditPermission = newChangeDelta.ForeignEditPermission;
                }

                // Null or empty new permissions leave the pending ones as they are. If the new set
                // matches the original content's permissions, ignoring order, the field is cleared
                // to null, since the edit has reverted to the baseline.
                if (newChangeDelta.Permissions?.Any() == true)
                {
                    DataObject originalDataObject =
                        Common.EntityJsonConverter.Deserialize<DataObject>(existingDataObject.OriginalContent ?? "");
                    existingChangeDelta.Permissions =
                        newChangeDelta.Permissions.EquivalentIgnoreOrder(originalDataObject?.Permissions)
                            ? null
                            : newChangeDelta.Permissions;
                }

                // The merged object is already a delta type, so it is serialized without a
                // contract resolver.
                changedDataObject.ChangeDelta =
                    Common.EntityJsonConverter.Serialize<SyncDataObjectChangeDelta>(existingChangeDelta, null);
            }

            // The merged row replaces the stored one.
            await this.InsertOrReplaceDataObject(dataObject, changedDataObject);
        }

        /// <summary>
        /// Inserts all the data objects in the <paramref name="dataObjectList"/>.
        /// </summary>
        /// <para>Takes the <see cref="IDataObject.IsFavorite"/> value from <see cref="IDataObject"/>
        /// within the <paramref name="dataObjectList"/>
        /// if the <see cref="IDataObject"/> already exists</para>
        /// <param name="dataObjectList">The data object list to insert.</param>
        /// <param name="maxJournalIdOfList">The maximum journal id of the global data object list that the passed
        /// <paramref name="dataObjectList"/> belongs to.</param>
        private async Task InsertOrReplaceAll(
            DataObjectList dataObjectList, int? maxJournalIdOfList)
        {
            // Runs on the full list before any filtering.
            await this.KeepFavoriteInformation(dataObjectList);

            IReadOnlyList<IDataObject> objects;
            // Without a journal id for the list, every object is written.
            if (maxJournalIdOfList.HasValue)
            {
                objects =
                    await this.FilterOutDataObjectsWithNewerMaxJournalIdInTheDatabase(
                        dataObjectList.Objects, maxJournalIdOfList.Value);
            }
            else
            {
                objects = dataObjectList.Objects;
            }

            IEnumerable<OpenSyncDataObject> openSyncDataObjects =
                objects.Select(this._dataObjectUtil.CreateOpenSyncDataObject);

            // The objects and their converted rows go to the overload together; the conversion is
            // materialized once with ToList.
            await this.InsertOrReplaceAll(objects, openSyncDataObjects.ToList());
        }
    }
}
