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
				if (foundDataObjects.Contains(Tuple.Create(item.ObjectTypeName, item.Guid)))
				{
					continue;
				}

				var result = await DataObjectDatabase.GetDataObjectAsync(item.ObjectTypeName, item.Guid);

				if (result == null)
				{
					continue;
				}

				foundDataObjects.Add(Tuple.Create(item.ObjectTypeName, item.Guid));

				dataObjects.Add(result.Item2.CommonDataObject);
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
					if (dataObject.IsUncommittedDataObject() && supportsUncommittedDataObjects)
					{
						return false;
					}
				}

				// With no filter every remaining item passes.
				if (queryFilter != null)
				{
					return dataObject.Matches(queryFilter);
				}

				return true;
			});
		}

		private IEnumerable<IDataObject> SearchDataObjects(IEnumerable<IDataObject> dataObjects, FieldName searchFieldName, string searchTerm)
		{
			return from dataObject in dataObjects
				   let value = DatabaseUtility.ConvertNullSafe<string>(dataObject.GetField(searchFieldName))
				   where value != null && DataSearch.Matches(searchTerm, value)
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

			await DataObjectDatabase.UpdateEntryAsync(dataObject);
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
			var uncommittedDataObjects = await DataObjectDatabase.GetUncommittedAndFavorizationInProgressDataObjectsAsync(minCreationTime);

			foreach (var dataObject in uncommittedDataObjects)
			{
				await UpdateSearchTable(new[] { dataObject });
			}

			//Take a snapshot of dependent data objects as well (which don't have to be uncommitted)
			var setDependentDataObjects = await DataObjectDatabase.GetDependentDataObjectsAsync(minCreationTime);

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
			return (await SearchDatabase.SearchColumnDatabase.GetValuesAsync(OpenSyncDatabase.Constants.SearchColumns.SearchColumnObjectTypeNamesConfigurationKey))
				.Select(item => new ObjectTypeName(item))
				.ToList();
		}

		private async Task SetSearchColumnObjectTypeNamesAsync(IEnumerable<ObjectTypeName> searchTypes)
		{
			await SearchDatabase.SearchColumnDatabase.StoreAsync(OpenSyncDatabase.Constants.SearchColumns.SearchColumnObjectTypeNamesConfigurationKey, searchTypes.Select(searchType => (string)searchType));
		}

		private async Task<IReadOnlyCollection<FieldName>> GetOldSearchColumnsAsync(ObjectTypeName objectTypeName)
		{
			return (await SearchDatabase.SearchColumnDatabase.GetValuesAsync(SearchColumnsConfigurationKey(objectTypeName))).Select(item => new FieldName(item)).ToList();
		}

		private async Task SetSearchColumnsAsync(ObjectTypeName objectTypeName, IEnumerable<FieldName> searchColumns)
		{
			await SearchDatabase.SearchColumnDatabase.UpdateObjectRow(objectTypeName, searchColumns);
		}

		private async Task DeleteSearchColumnsAsync(ObjectTypeName objectTypeName)
		{
			await SearchDatabase.SearchColumnDatabase.RemoveObjectRow(objectTypeName);
		}

		private OpenSyncSearchDataObject CreateSearchEntry(IDataObject dataObject)
		{
			IObjectTypeDefinition objectTypeDefinition;
			// Types without a definition return null, and UpdateSearchTable drops them.
			if (!_definitionRepository.TryGetObjectTypeDefinition(dataObject.ObjectTypeName, out objectTypeDefinition))
			{
				//"transient"/default data type should be skipped because it has no search columns
				Debug.Assert(dataObject is ILocalDataObject, "Should not see this loading a non-transient object");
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
			await SearchDatabase.SearchDataEntryDatabase.UpdateSearchDataEntry((table, sqlParameterCreateFunc) =>
			{
				DbCommand command = table.CreateCommand();
				command.CommandText = string.Format(CultureInfo.InvariantCulture, "DELETE FROM {0} WHERE {1}=@{2} AND {3}=@{4}", table.GetTableSelectorSql(), table.GetFieldNameSql(SearchDataEntryDatabase.FieldNames.ObjectTypeName), SearchDataEntryDatabase.FieldNames.ObjectTypeName, table.GetFieldNameSql(SearchDataEntryDatabase.FieldNames.Guid), SearchDataEntryDatabase.FieldNames.Guid);
				command.Parameters.Add(sqlParameterCreateFunc(SearchDataEntryDatabase.FieldNames.ObjectTypeName, objectTypeName));
				command.Parameters.Add(sqlParameterCreateFunc(SearchDataEntryDatabase.FieldNames.Guid, gguid));

				return command;
			});
		}

		private async Task UpdateSearchTable(IEnumerable<IDataObject> dataObjects)
		{
			var searchEntries = dataObjects.Select(dataObject => CreateSearchEntry(dataObject)).Where(searchEntry => searchEntry != null).ToList();

			// Nothing is written to the search table when no object produced a search entry.
			if (!searchEntries.Any())
			{
				return;
			}

			await SearchDatabase.SearchDataEntryDatabase.UpdateSearchEntriesAsync(searchEntries);
		}

		/// <summary>
		/// Takes a data object and merges it into the database
		/// If the data object does not already exist, it is simply inserted
		/// </summary>
		public async Task UpdateDataObjectList(DataObjectList dataObjectList, int? maxJournalIdOfList = null)
		{
			// When no list-level max journal id is passed, the next one from the database is used
			// as the threshold, so a local copy is skipped only when its own MaxJournalId is
			// strictly greater than that value.
			List<IDataObject> dataObjectsOfDifferentMaxJournalId = await FilterOutDataObjectsWithNewerMaxJournalIdInTheDatabase(dataObjectList, maxJournalIdOfList ?? await DataObjectDatabase.GetNextMaxJournalId());

			// If every object was skipped, neither the store nor the search table is touched, but
			// listeners are still notified below.
			if (dataObjectsOfDifferentMaxJournalId.Any())
			{
				var newDataObjectList = new DataObjectList(dataObjectsOfDifferentMaxJournalId);

				await DataObjectDatabase.UpdateEntriesAsync(newDataObjectList);
				await UpdateSearchTable(newDataObjectList);
			}

			OnDatabaseChanged();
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
			OpenSyncDataObject localDataObject = (await DataObjectDatabase.GetDataObjectAsync(serverDataObject.ObjectTypeName, serverDataObject.Guid))?.Item2;
			//localDateObject can be null when it has been deleted by user, then subsequent delta updates populate this method with a null localDataObject
			return localDataObject != null && localDataObject.MaxJournalId > serverMaxJournalId;
		}

		public async Task RemoveDataObject(GUID gguid, ObjectTypeName objectTypeName)
		{
			OpenSyncDataObject dataObject = await DataObjectDatabase.RemoveAndGetDataObject(gguid, objectTypeName);
			// A missing object returns quietly without a search update or notification; otherwise
			// its search rows are deleted by type and guid.
			if (dataObject == null)
            {
				return;
            }

			await RemoveSearchEntry(objectTypeName: dataObject.ObjectTypeName, gguid: dataObject.Guid);
			OnDatabaseChanged();
		}

		public async Task RemoveDataObjects(IEnumerable<DataObjectTag> dataObjectTags)
		{
			// Removes objects one by one, so each removed object raises its own change
			// notification.
			foreach (var dataObjectTag in dataObjectTags)
			{
				await RemoveDataObject(dataObjectTag.Guid, dataObjectTag.ObjectTypeName);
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
				var existingDataObject = await DataObjectDatabase.GetDataObjectAsync(dataObject.ObjectTypeName, dataObject.Guid);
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
					openSyncDataObject = new OpenSyncDataObject(dataObject);
				}
				else
				{
					//NOTE: if there are change for this data object, we do not overwrite the data object based on the the authoritative server side, we wait until the changes have been committed first (digression: one could argue that local modifications should be disallowed for data objects whose data is not 100% up to date; then we could always overwrite them)
					if (existingDataObject.Item2.ChangeType == SyncOperationType.None || forceOverwriteExistingChanges)
					{
						openSyncDataObject = existingDataObject.Item2;
						OpenSyncDataObject.ReplaceJsonDocument(openSyncDataObject, dataObject);
					}
					else
					{
						return;
					}
				}

				await DataObjectDatabase.UpdateEntryAsync(openSyncDataObject);

				if (dataObject is DataObjectListItem)
				{
					// If linking the search entries of a list item fails, the row just written is
					// removed again so that no stored object is left without matching search
					// entries; the exception itself is swallowed.
					try
					{
						await UpdateLinkedDataObjectSearchEntries((DataObjectListItem)dataObject);
					}
					catch
					{
						await DataObjectDatabase.RemoveAndGetDataObject(dataObject.Guid, dataObject.ObjectTypeName);
					}
				}
				else
				{
					await UpdateSearchTable(new[] { dataObject });
				}

				// Listeners are notified only when a new row was inserted, not when an existing
				// one was overwritten.
				if (addedDataObject)
				{
					OnDatabaseChanged();
				}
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
		}

		private async Task<IReadOnlyList<OpenSyncDataObject>> GetFavoriteOpenSyncDataObjects(ObjectTypeName objectTypeName)
		{
			// The two conditions are concatenated into one selection on favorized state and type,
			// which does not include objects still in progress.
			return SelectionBuilder
				.Where(DataObjectDatabase.FieldNames.FavorizationState, ComparisonOperator.EqualTo, FavorizationState.Favorized, false)
				.Concat(SelectionBuilder.Where(DataObjectDatabase.FieldNames.ObjectTypeName, ComparisonOperator.EqualTo, objectTypeName, false))
				.QueryFromSelection(DataObjectDatabase);
		}

		/// <summary>
		/// Matches on Favorized or FavorizationInProgress for the type, so the state reported below
		/// can be either value; anything not found reads as FavorizationState.Default.
		/// </summary>
		private async Task<IReadOnlyList<OpenSyncDataObject>> GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(ObjectTypeName objectTypeName)
		{
			return SelectionBuilder
				.Where(DataObjectDatabase.FieldNames.FavorizationState, ComparisonOperator.EqualTo, FavorizationState.Favorized, false)
				.Concat(SelectionBuilder.Where(DataObjectDatabase.FieldNames.FavorizationState, ComparisonOperator.EqualTo, FavorizationState.FavorizationInProgress, false))
				.Concat(SelectionBuilder.Where(DataObjectDatabase.FieldNames.ObjectTypeName, ComparisonOperator.EqualTo, objectTypeName, false))
				.QueryFromSelection(DataObjectDatabase);
		}

		public async Task StoreFileInfoList(ObjectTypeName objectTypeName, GUID gguid, DataObjectFileInfoList fileInfoList)
		{
			//Remove old file infos (old file infos are irrelevant in this case, because the data in the server complelety replaces them)
			await DataObjectDatabase.FileInfoDatabase.DeleteFileInfos(objectTypeName, gguid);

			List<OpenSyncFileInfo> openSyncFileInfoList = new List<OpenSyncFileInfo>();
			foreach (var fileInfo in fileInfoList)
			{
				OpenSyncFileInfo openSyncFileInfo = new OpenSyncFileInfo();
				openSyncFileInfo.ObjectTypeName = objectTypeName;
				openSyncFileInfo.Guid = gguid;
				openSyncFileInfo.Uri = fileInfo.FileUrl;
				openSyncFileInfo.Rel = fileInfo.Rel;
				openSyncFileInfo.ContentType = fileInfo.ContentType;
				openSyncFileInfo.IsActivityStream = fileInfo.IsActivityStream;
				openSyncFileInfo.FileName = fileInfo.FileName; //Text
				openSyncFileInfo.FileSize = fileInfo.FileSize; //Int64 (value in bytes)
				openSyncFileInfo.ValidUntilDate = fileInfo.ValidUntil; //DateTime (date/time)

				openSyncFileInfoList.Add(openSyncFileInfo);
			}

			await DataObjectDatabase.FileInfoDatabase.StoreFileInfos(openSyncFileInfoList);
		}

		public async Task<IEnumerable<OpenSyncFileInfo>> GetFileInfoListForPendingUploads()
		{
			return await DataObjectDatabase.FileInfoDatabase.GetFileInfosForPendingUpload();
		}

		public async Task<OpenSyncFileInfo> GetFileInfoForPendingUpload(ObjectTypeName objectTypeName, GUID gguid, string fileId)
		{
			return await DataObjectDatabase.FileInfoDatabase.GetFileInfoForPendingUpload(objectTypeName, gguid, fileId);
		}

		public async Task RemoveFileInfos(IEnumerable<DataObjectTag> dataObjectTags)
		{
			await DataObjectDatabase.FileInfoDatabase.RemoveFileInfos(dataObjectTags);
		}

		public async Task<DataObjectList> GetFavorites(ObjectTypeName objectTypeName, LorleRix.DomainEntity.Query.Query query = null)
		{
			IReadOnlyList<OpenSyncDataObject> favoriteOpenSyncDataObjects = await GetFavoriteOpenSyncDataObjects(objectTypeName);
			// Search columns are passed as null because these entries are used only to load the
			// objects and not for indexing.
			var favoriteSearchEntries = favoriteOpenSyncDataObjects.Select(item => new OpenSyncSearchDataObject(item.CommonDataObject, (IEnumerable<FieldName>)null));
			IEnumerable<IDataObject> filteredDataObjects = await LoadDataObjects(favoriteSearchEntries);
			//We just do a ToList here to optimize for the common case
			if (query != null)
			{
				// ToList evaluates the filter once, so the ordering and the linking below do not
				// run the lazy filter again.
				filteredDataObjects = FilterDataObjects(filteredDataObjects, query.QueryFilter, false).ToList();

				if (query.QueryOrderings != null)
				{
					filteredDataObjects = OrderDataObjects(filteredDataObjects, query.QueryOrderings);
				}
			}

			// Only objects that GetLinkedDataObjectList returns are kept in the result.
			var linkedDataObjectList = await GetLinkedDataObjectList(new DataObjectList(filteredDataObjects), CancellationToken.None);
			var filteredDataObjectList = new DataObjectList(linkedDataObjectList.Select(item => item.DataObject));

			return filteredDataObjectList;
		}

		public async Task<FavorizationState> GetFavorizationState(ObjectTypeName objectTypeName, GUID gguid)
		{
			IReadOnlyList<OpenSyncDataObject> favoriteOpenSyncDataObjects = await GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(objectTypeName);
			var result = favoriteOpenSyncDataObjects.FirstOrDefault(item => item.CommonDataObject.Guid == gguid);
			return result == null ? FavorizationState.Default : result.FavorizationState;
		}

		public async Task<IDictionary<GUID, FavorizationState>> GetStateOfDataObjectFavorites(ObjectTypeName objectTypeName)
		{
			IReadOnlyList<OpenSyncDataObject> favoriteOpenSyncDataObjects = await GetFavoriteAndFavorizationInProgressOpenSyncDataObjects(objectTypeName);

			// Each guid must be unique per type, or ToDictionary throws.
			return favoriteOpenSyncDataObjects.ToDictionary(item => item.Guid, item => item.FavorizationState);
		}

		public async Task SetDataObjectFavorizationInProgress(IDataObject dataObject)
		{
			//Take the passed data object, there is no guarantee that we have it ready in the database as required
			if (dataObject.Guid == null)
			{
				return;
			}
			
			var existingDataObject = await DataObjectDatabase.GetDataObjectAsync(dataObject.ObjectTypeName, dataObject.Guid);
			OpenSyncDataObject openSyncDataObject = null;

			if (existingDataObject == null)
			{
				openSyncDataObject = new OpenSyncDataObject(dataObject);
			}
			else
			{
				openSyncDataObject = existingDataObject.Item2;
			}

			// Only the favorization state changes; the other fields of an existing row keep their
			// stored values, and the row is not re-indexed.
			openSyncDataObject.FavorizationState = FavorizationState.FavorizationInProgress;

			await DataObjectDatabase.UpdateEntryAsync(openSyncDataObject);
		}
	}
}
