#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.Backend.Server.Feature;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Data.Common;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using System.Globalization;
using DorvaLin.Core.Storage.Common;
using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

#endregion

namespace DorvaLin.Core.Storage.OpenSync.Database
{
	public sealed partial class DataObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
	{
		private async Task<IEnumerable<IDataObject>> LoadDataObjects(IEnumerable<OpenSyncSearchDataObject> searchResult)
		{
			// The same object can appear in several search rows, one for each search column, so
			// duplicates are removed here; an object that no longer exists in the store is skipped
			// and not remembered.
			HashSet<Tuple<ObjectTypeName, GUID>> foundDataObjects = new HashSet<Tuple<ObjectTypeName, GUID>>();

			List<IDataObject> dataObjects = new List<IDataObject>();

			// The output order follows the first occurrence of each object in the search result.
			foreach (var item in searchResult)
			{
				if (foundDataObjects.Contains(Tuple.Create((ObjectTypeName)item.ObjectTypeName, (GUID)item.Guid)))
				{
					continue;
				}

				var result = await GetOpenSyncDataObject((GUID)item.Guid, (ObjectTypeName)item.ObjectTypeName);

				if (result == null)
				{
					continue;
				}

				foundDataObjects.Add(Tuple.Create((ObjectTypeName)item.ObjectTypeName, (GUID)item.Guid));

				dataObjects.Add(_dataObjectUtil.CreateDataObject(result));
			}

			return dataObjects;
		}

		private IEnumerable<IDataObject> FilterDataObjects(IEnumerable<IDataObject> dataObjects, IQueryFilter queryFilter, bool includeUncommitted)
		{
			return Filter(dataObjects, queryFilter, includeUncommitted, dataObject => dataObject);
		}

		private IEnumerable<LinkedDataObject> FilterDataObjects(IEnumerable<LinkedDataObject> linkedDataObjects, IQueryFilter queryFilter, bool includeUncommitted)
		{
			return Filter(linkedDataObjects, queryFilter, includeUncommitted, linkedDataObject => linkedDataObject.DataObject);
		}

		private IEnumerable<T> Filter<T>(IEnumerable<T> items, IQueryFilter queryFilter, bool includeUncommitted, Func<T, IDataObject> dataObjectFunc)
		{
			// Uncommitted objects are dropped only when the server can query them; otherwise they
			// are kept even when includeUncommitted is false.
			bool supportsUncommittedDataObjects = _serverFeatureSet.CanQueryUncommittedDataObjects.IsAvailable;

			return items.Where(item =>
			{
				var dataObject = dataObjectFunc(item);

				if (!includeUncommitted)
				{
					//NOTE: uncommitted data objects are retrieved by including them in the search_data table, therefore, we need to explicitely filter out uncommitted data objects by default
					if (dataObject.TryGetField(FieldNames.IsSystemUncommitted, out var uncommitted) && true.Equals(uncommitted) && supportsUncommittedDataObjects)
					{
						return false;
					}
				}

				// With no filter every remaining item passes.
				if (queryFilter != null)
				{
					return queryFilter.IsSatisfiedBy(dataObject);
				}

				return true;
			});
		}

		private IEnumerable<IDataObject> SearchDataObjects(IEnumerable<IDataObject> dataObjects, FieldName searchFieldName, string searchTerm)
		{
			return from dataObject in dataObjects
				   let value = dataObject.GetField(searchFieldName)?.ToString()
				   where value != null && value.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0
				   select dataObject;
		}

		private static IEnumerable<IDataObject> OrderDataObjects(IEnumerable<IDataObject> dataObjects, IEnumerable<IQueryOrdering> orderings)
		{
			return Order(dataObjects, orderings, (dataObject, fieldName) => dataObject.GetField(fieldName));
		}

		private static IEnumerable<LinkedDataObject> OrderDataObjects(IEnumerable<LinkedDataObject> linkedDataObjects, IEnumerable<IQueryOrdering> orderings)
		{
			return Order(linkedDataObjects, orderings, (linkedDataObject, fieldName) =>
			{
				object outValue;

				if (linkedDataObject.DataObject.TryGetField(fieldName, out outValue))
				{
					return outValue;
				}

				// Falls back to the unqualified field name, but only when the qualifier names the
				// target type, so a qualified ordering field still resolves on the object itself.
				ObjectTypeName objectTypeName;
				FieldName actualFieldName;
				fieldName.ExtractObjectTypeNameAndFieldName(out objectTypeName, out actualFieldName);

				if (objectTypeName.IsTargetType() && linkedDataObject.DataObject.TryGetField(fieldName.GetUnqualifiedFieldName(), out outValue))
				{
					return outValue;
				}

				return null;
			});
		}

		private static IEnumerable<T> Order<T>(IEnumerable<T> items, IEnumerable<IQueryOrdering> orderings, Func<T, FieldName, object> fieldValueFunc)
		{
			// A null orderings list returns the items in their incoming order.
			if (orderings == null)
			{
				return items;
			}

			IEnumerable<T> orderedItems = items;

			foreach (var ordering in orderings)
			{
				orderedItems = Order(orderedItems, ordering, fieldValueFunc);
			}

			return orderedItems;
		}

		private static IEnumerable<T> Order<T>(IEnumerable<T> items, IQueryOrdering ordering, Func<T, FieldName, object> fieldValueFunc)
		{
			// When the input is already ordered, ThenBy is used so an earlier ordering stays the
			// primary key. Each ordering after the first therefore only breaks ties, for example
			// ordering by name and then by date sorts by date only within equal names.
			IOrderedEnumerable<T> orderedItems = items as IOrderedEnumerable<T>;

			if (orderedItems != null)
			{
				if (ordering.Direction != SortOrderDirection.Ascending)
				{
					return orderedItems.ThenByDescending(item => fieldValueFunc(item, ordering.Field));
				}

				return orderedItems.ThenBy(item => fieldValueFunc(item, ordering.Field));
			}

			if (ordering.Direction != SortOrderDirection.Ascending)
			{
				return items.OrderByDescending(item => fieldValueFunc(item, ordering.Field));
			}

			return items.OrderBy(item => fieldValueFunc(item, ordering.Field));
		}

		async Task SaveLastUsedTimeStamp(OpenSyncDataObject dataObject)
		{
			// The time stamp is taken in UTC, the same clock used for the 30-day window in
			// UpdateDirtySearchTableRows.
			dataObject.LastUsed = DateTime.UtcNow;

			await (await GetConnectionAsync()).InsertOrReplaceAsync(dataObject);
		}

		/// <summary>
		/// Search index is only updated when backend is signaling that something could have changed. Therefore, dirty/uncommitted and/or dependent data object may need to be corrected anyways.
		/// </summary>
		public async Task UpdateDirtySearchTableRows()
		{
			//First take a snapshot of current uncommitted and favorization-in-progress data objects (based on current time stamp, new data objects being uncommitted, might be created while this method is being called)
			//BUT limit our set to a certain date/time to prevent continously increasing set of data objects which solves potential out of memory problems as well as frustrating UI experience of infinite list of objects being returned (the client has no way to distinguish between restored/temporary and truly uncommitted data objects)
			DateTime minCreationTime = DateTime.UtcNow - TimeSpan.FromDays(30);

			// Each object is indexed in its own call, so one object that yields no entry does not
			// affect the others.
			var connection = await GetConnectionAsync();
			var uncommittedDataObjects = _dataObjectUtil.CreateDataObjectList(await connection.QueryAsync<OpenSyncDataObject>(dataObject =>
				(dataObject.ChangeType == SyncOperationType.Create || dataObject.FavorizationState == FavorizationState.FavorizationInProgress)
				&& dataObject.LastUsed >= minCreationTime)).Objects;

			foreach (var dataObject in uncommittedDataObjects)
			{
				await UpdateSearchTable(new[] { dataObject });
			}

			//Take a snapshot of dependent data objects as well (which don't have to be uncommitted)
			var setDependentDataObjects = _dataObjectUtil.CreateDataObjectList(await connection.QueryAsync<OpenSyncDataObject>(dataObject =>
				dataObject.ParentGuid != null && dataObject.LastUsed >= minCreationTime)).Objects;

			foreach (var dataObject in setDependentDataObjects)
			{
				await UpdateSearchTable(new[] { dataObject });
			}
		}

		private bool SearchColumnsDiffer(IReadOnlyCollection<FieldName> oldSearchColumns, IReadOnlyList<FieldName> searchColumns)
		{
			// A different count is enough to report a change; when the counts match, the columns
			// are compared as sets, so reordered columns do not count as a change.
			if (oldSearchColumns.Count != searchColumns.Count)
			{
				return true;
			}

			return !new HashSet<FieldName>(oldSearchColumns).SetEquals(searchColumns);
		}

		/// <summary>
		/// Optimization, in case stored search columns have not changed, only reruns sql indexing if changed - indexing can take a while - especially on big tables
		/// </summary>
		private async Task<IReadOnlyCollection<ObjectTypeName>> GetSearchColumnObjectTypeNamesAsync()
		{
			return await GetSearchColumnObjectTypesAsync();
		}

		private async Task SetSearchColumnObjectTypeNamesAsync(IEnumerable<ObjectTypeName> searchTypes)
		{
			await (await GetConnectionAsync()).InsertOrReplaceAsync(new OpenSyncMetadata
			{
				Key = OpenSyncMetadata.SearchColumnObjectTypeNames,
				Value = string.Join(",", searchTypes.Select(searchType => (string)searchType))
			});
		}

		private async Task<IReadOnlyCollection<FieldName>> GetOldSearchColumnsAsync(ObjectTypeName objectTypeName)
		{
			return await LoadTrackingColumns(objectTypeName);
		}

		private async Task SetSearchColumnsAsync(ObjectTypeName objectTypeName, IEnumerable<FieldName> searchColumns)
		{
			await (await GetConnectionAsync()).InsertOrReplaceAsync(new OpenSyncMetadata
			{
				Key = OpenSyncMetadata.SearchColumns((string)objectTypeName),
				Value = string.Join(",", searchColumns.Select(searchColumn => (string)searchColumn))
			});
		}

		private async Task DeleteSearchColumnsAsync(ObjectTypeName objectTypeName)
		{
			await RemoveRecordsBaseOnObjectType(objectTypeName);
		}

		private OpenSyncSearchDataObject CreateSearchEntry(IDataObject dataObject)
		{
			IObjectTypeDefinition objectTypeDefinition;
			// Types without a definition return null, and UpdateSearchTable drops them.
			if (!_definitionRepository.TryGetObjectTypeDefinition(dataObject.ObjectTypeName, out objectTypeDefinition))
			{
				//"transient"/default data type should be skipped because it has no search columns

				return null;
			}

			IReadOnlyList<FieldName> searchColumns = objectTypeDefinition.SearchColumnNames;

			// A type with no search columns gets no search entry at all.
			if (searchColumns == null || !searchColumns.Any())
			{
				//data types that don't provide search columns are skipped
				return null;
			}

			return new OpenSyncSearchDataObject(dataObject, searchColumns);
		}

		private async Task RemoveSearchEntry(string objectTypeName, string gguid)
		{
			// The search row's id is "<gguid>_<type>" (see OpenSyncSearchDataObject).
			var searchEntryId = $"{gguid}_{objectTypeName}";
			await (await GetConnectionAsync()).DeleteAsync<OpenSyncSearchDataObject>(entry => entry.Id == searchEntryId);
		}

		private async Task UpdateSearchTable(IEnumerable<IDataObject> dataObjects)
		{
			var searchEntries = dataObjects.Select(dataObject => CreateSearchEntry(dataObject)).Where(searchEntry => searchEntry != null).ToList();

			// Nothing is written to the search table when no object produced a search entry.
			if (!searchEntries.Any())
			{
				return;
			}

			await (await GetConnectionAsync()).InsertOrReplaceAllAsync(searchEntries);
		}

		/// <summary>
		/// Takes a data object and merges it into the database
		/// If the data object does not already exist, it is simply inserted
		/// </summary>
		public async Task UpdateDataObjectList(DataObjectList dataObjectList, int? maxJournalIdOfList = null)
		{
			// When a list-level max journal id is passed, a local copy is kept only when its own
			// MaxJournalId is strictly greater than that value; favorite states stay.
			await InsertOrReplaceAll(dataObjectList, maxJournalIdOfList);
		}

		/// <summary>
		/// Keeps the input order and drops only the objects whose local copy is newer; equal
		/// MaxJournalId values still overwrite.
		/// </summary>
		private async Task<List<IDataObject>> FilterOutDataObjectsWithNewerMaxJournalIdInTheDatabase(IEnumerable<IDataObject> serverDataObjects, int serverMaxJournalId)
		{
			List<IDataObject> result = new List<IDataObject>();
			foreach (IDataObject serverDataObject in serverDataObjects)
			{
				//Skip the data objects whose local MaxJournalId is newer than the MaxJournalId value from the server
				if (await DatabaseHasNewerMaxJournalId(serverDataObject, serverMaxJournalId))
				{
					continue;
				}
				result.Add(serverDataObject);
			}
			return result;
		}

		private async Task<bool> DatabaseHasNewerMaxJournalId(IDataObject serverDataObject, int serverMaxJournalId)
		{
			// A missing local copy never blocks the server version, so a record deleted locally is
			// written back when a later delta update brings it again.
			//localDateObject can be null when it has been deleted by user, then subsequent delta updates populate this method with a null localDataObject
			return await HasLaterJournalEntries(serverDataObject, serverMaxJournalId);
		}

		public async Task RemoveDataObject(GUID gguid, ObjectTypeName objectTypeName)
		{
			var objectTypeNameString = objectTypeName.ToString();
			var gguidString = gguid.ToString();
			var removedCount = await (await GetConnectionAsync()).DeleteAsync<OpenSyncDataObject>(
				dataObject => dataObject.ObjectTypeName == objectTypeNameString && dataObject.Gguid == gguidString);
			// A missing object returns quietly without a search update; otherwise its search rows
			// are deleted by type and guid.
			if (removedCount == 0)
            {
				return;
            }

			await RemoveSearchEntry(objectTypeName: objectTypeNameString, gguid: gguidString);
		}

		public async Task RemoveDataObjects(IEnumerable<DataObjectTag> dataObjectTags)
		{
			// Removes objects one by one, so each removed object raises its own change
			// notification.
			foreach (var dataObjectTag in dataObjectTags)
			{
				await RemoveDataObject(dataObjectTag.GGUID, dataObjectTag.ObjectTypeName);
			}
		}

		/// <summary>
		/// Updates all specified references in the list object at the same time
		/// </summary>
		public async Task RefreshDataObject(IDataObject dataObject, IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects = null, bool forceOverwriteExistingChanges = false)
		{
			await RefreshDataObjectAsync(dataObject, true, forceOverwriteExistingChanges);
			await RefreshDependentDataObjectsAsync(dataObject, dependentDataObjects);
		}

		private async Task RefreshDependentDataObjectsAsync(IDataObject parentDataObject, IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects)
		{
			if (dependentDataObjects == null)
			{
				return;
			}

			Debug.Assert(dependentDataObjects != null);

			foreach (var dependentDataObjectsMap in dependentDataObjects)
			{
				foreach (var dependentDataObject in dependentDataObjectsMap.Value)
				{
					bool forceOverwriteExistingChanges = false;
					await RefreshDataObjectAsync(dependentDataObject, false, forceOverwriteExistingChanges);
				}
			}
		}

		private async Task RefreshDataObjectAsync(IDataObject dataObject, bool addIfMissing, bool forceOverwriteExistingChanges)
		{
			bool addedDataObject = false;

			// A null dataObject is ignored without any error.
			if (dataObject != null)
			{
				var existingDataObject = await GetOpenSyncDataObject(dataObject.GGUID, dataObject.ObjectTypeName);
				OpenSyncDataObject openSyncDataObject;

				if (existingDataObject == null)
				{
					// Dependent objects are refreshed with addIfMissing false, so they only update
					// rows that already exist and never create new ones.
					if (!addIfMissing)
					{
						return;
					}

					addedDataObject = true;
					openSyncDataObject = _dataObjectUtil.CreateOpenSyncDataObject(dataObject);
				}
				else
				{
					//NOTE: if there are change for this data object, we do not overwrite the data object based on the the authoritative server side, we wait until the changes have been committed first (digression: one could argue that local modifications should be disallowed for data objects whose data is not 100% up to date; then we could always overwrite them)
					if (existingDataObject.ChangeType == SyncOperationType.None || forceOverwriteExistingChanges)
					{
						openSyncDataObject = existingDataObject;
						_dataObjectUtil.InitializeOpenSyncDataObject(dataObject, openSyncDataObject);
					}
					else
					{
						return;
					}
				}

				await (await GetConnectionAsync()).InsertOrReplaceAsync(openSyncDataObject);

				await UpdateSearchTable(new[] { dataObject });
			}
		}

		private void SetChangeDeltaRefresh(ObjectTypeName objectTypeName, GUID gguid, int? maxJournalId, OpenSyncDataObject openSyncDataObject)
		{
			openSyncDataObject.ChangeType = SyncOperationType.Refresh;
			// Marks the object for a refresh sync; the delta carries only type, guid and an
			// optional journal id, serialized as JSON into ChangeDelta.
			SyncDataObjectChangeDelta changeDelta = new SyncDataObjectChangeDelta()
			{
				ObjectTypeName = objectTypeName,
				Guid = gguid,
				MaxJournalId = maxJournalId
			};

			openSyncDataObject.ChangeDelta = EntityJsonConverter.Serialize<SyncDataObjectChangeDelta>(changeDelta);
		}

		/// <summary>
		/// Need to clear changes because there is an edge case, that the sync engine can not handle properly:
		/// (1) at a certain revision, the data object is deleted; this acknowledged changes cannot be committed because of locally made changes; NOTE: if the client can read this data object, there need to be new changes, otherwise the server would deny sync of this data object with not found
		/// (2) in a certain state, the application changes the data object to fulfill the service rules again; at this point the server knows that the data object needs to be deleted (in the future); (NOTE: this scenario is only possible, if the businness rules are designed badly, but at least we should be prepared to be crash proof)
		/// (3) a sync is performed; the answer from the server includes a delete for the not found data object and will say it confirmed the changes acknowledged before, but they cannot be confirmed, since the data has been modified
		/// </summary>
		/// <returns>nothing</returns>
		/// <param name="tags">Tags.</param>
		public async Task ClearChangesForAcknowledged(IList<DataObjectTag> tags)
		{
			// records deleted locally leave the store, the others keep their data without a pending change
			await AcceptDataObjects(tags);
		}

		private async Task<IReadOnlyList<OpenSyncDataObject>> GetFavoriteOpenSyncDataObjects(ObjectTypeName objectTypeName)
		{
			// The two conditions are concatenated into one selection on favorized state and type,
			// which does not include objects still in progress.
			var objectTypeNameString = objectTypeName.ToString();
			return await (await GetConnectionAsync()).QueryAsync<OpenSyncDataObject>(dataObject =>
				dataObject.FavorizationState == FavorizationState.Favorized && dataObject.ObjectTypeName == objectTypeNameString);
		}

		/// <summary>
		/// Matches on Favorized or FavorizationInProgress for the type, so the state reported below
		/// can be either value; anything not found reads as FavorizationState.Default.
		/// </summary>
		private async Task<IReadOnlyList<OpenSyncDataObject>> GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(ObjectTypeName objectTypeName)
		{
			var objectTypeNameString = objectTypeName.ToString();
			return await (await GetConnectionAsync()).QueryAsync<OpenSyncDataObject>(dataObject =>
				(dataObject.FavorizationState == FavorizationState.Favorized || dataObject.FavorizationState == FavorizationState.FavorizationInProgress)
				&& dataObject.ObjectTypeName == objectTypeNameString);
		}

		public async Task StoreFileInfoList(ObjectTypeName objectTypeName, GUID gguid, DataObjectFileInfoList fileInfoList)
		{
			//Remove old file infos (old file infos are irrelevant in this case, because the data in the server complelety replaces them)
			await KeepFileInfoListInSync(fileInfoList, objectTypeName, gguid);
		}

		public async Task<IEnumerable<OpenSyncFileInfo>> GetFileInfoListForPendingUploads()
		{
			return await GetOpenSyncFileInfosForUpload();
		}

		public async Task<OpenSyncFileInfo> GetFileInfoForPendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId)
		{
			var objectTypeNameString = objectTypeName.ToString();
			var gguidString = gguid.ToString();
			return await (await GetConnectionAsync()).QueryFirstOrDefaultAsync<OpenSyncFileInfo>(row => row.Status == OpenSyncFileInfoStatus.PendingUpload
				&& row.ObjectTypeName == objectTypeNameString && row.Gguid == gguidString && row.Id == fileId);
		}

		public async Task RemoveFileInfos(IEnumerable<DataObjectTag> dataObjectTags)
		{
			foreach (var dataObjectTag in dataObjectTags)
			{
				await RemoveFileInfo(dataObjectTag.ObjectTypeName, dataObjectTag.GGUID);
			}
		}

		public async Task<DataObjectList> GetFavorites(ObjectTypeName objectTypeName, LorleRix.DomainEntity.Query.Query query = null)
		{
			IReadOnlyList<OpenSyncDataObject> favoriteOpenSyncDataObjects = await GetFavoriteOpenSyncDataObjects(objectTypeName);
			// Search columns are passed as null because these entries are used only to load the
			// objects and not for indexing.
			IEnumerable<IDataObject> filteredDataObjects = _dataObjectUtil.CreateDataObjectList(favoriteOpenSyncDataObjects).Objects;
			//We just do a ToList here to optimize for the common case
			if (query != null)
			{
				// ToList evaluates the filter once, so the ordering and the linking below do not
				// run the lazy filter again.
				filteredDataObjects = FilterDataObjects(filteredDataObjects, _queryModifierService.ProcessFilter(query.Filter, objectTypeName), false).ToList();

				if (query.OrderBy != null)
				{
					filteredDataObjects = OrderDataObjects(filteredDataObjects, query.OrderBy);
				}
			}

			return new DataObjectList(filteredDataObjects);
		}

		public async Task<FavorizationState> GetFavorizationState(ObjectTypeName objectTypeName, GUID gguid)
		{
			IReadOnlyList<OpenSyncDataObject> favoriteOpenSyncDataObjects = await GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(objectTypeName);
			var gguidString = gguid?.ToString();
			var result = favoriteOpenSyncDataObjects.FirstOrDefault(item => item.Gguid == gguidString);
			return result == null ? FavorizationState.NotFavorized : result.FavorizationState;
		}

		public async Task<IDictionary<GUID, FavorizationState>> GetStateOfDataObjectFavorites(ObjectTypeName objectTypeName)
		{
			IReadOnlyList<OpenSyncDataObject> favoriteOpenSyncDataObjects = await GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(objectTypeName);

			// Each guid must be unique per type, or ToDictionary throws.
			return favoriteOpenSyncDataObjects.ToDictionary(item => (GUID)item.Gguid, item => item.FavorizationState);
		}

		public async Task SetDataObjectFavorizationInProgress(IDataObject dataObject)
		{
			//Take the passed data object, there is no guarantee that we have it ready in the database as required
			if (dataObject.GGUID == null)
			{
				return;
			}
			
			var existingDataObject = await GetOpenSyncDataObject(dataObject.GGUID, dataObject.ObjectTypeName);
			OpenSyncDataObject openSyncDataObject = null;

			if (existingDataObject == null)
			{
				openSyncDataObject = _dataObjectUtil.CreateOpenSyncDataObject(dataObject);
			}
			else
			{
				openSyncDataObject = existingDataObject;
			}

			// Only the favorization state changes; the other fields of an existing row keep their
			// stored values, and the row is not re-indexed.
			openSyncDataObject.FavorizationState = FavorizationState.FavorizationInProgress;

			await (await GetConnectionAsync()).InsertOrReplaceAsync(openSyncDataObject);
		}
	}
}
