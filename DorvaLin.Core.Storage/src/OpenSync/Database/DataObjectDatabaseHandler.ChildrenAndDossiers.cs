/*
 * Reads stored sync records through the database connection and turns them into data object lists.
 * Interval reads narrow records by date overlap, then by the query filter, then by team, and raise
 * AnswerNotDefinedException when the time frame is not synchronized and nothing matched. Children
 * are returned only while their parent exists and is not marked deleted. Dossier lists load links,
 * keep one link per target, convert the linked objects into dossier objects, then search, order
 * and page them in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
	public sealed partial class DataObjectDatabaseHandler: OpenSyncDatabaseHandlerBase, IDataObjectDatabaseHandler
	{
		public async Task<DataObjectList> GetDataObjectListAsync(ObjectTypeName objectTypeName, IQueryFilter filter, TeamFilter teamFilter, DateTime intervalStartTime, DateTime intervalEndTime)
		{
			IDatabaseConnection connection = await GetConnectionAsync();
			string typeString = objectTypeName.ToString();
			// Only records whose StartDate/EndDate overlap the requested interval.
			IReadOnlyList<OpenSyncDataObject> data = await connection.QueryAsync<OpenSyncDataObject>(d => d.ObjectTypeName == typeString
				&& d.StartDate <= intervalEndTime && d.EndDate >= intervalStartTime);
			DataObjectList dataObjectList = _dataObjectUtil.CreateDataObjectList(data);

			// The query filter runs first and its result is passed to the team filter, so team
			// filtering only sees objects that already passed the query filter.
			dataObjectList = new DataObjectList(await FilterDataObjectListByTeam(objectTypeName, FilterDataObjects(dataObjectList.Objects, filter, false), teamFilter));

			// An empty result is only a valid answer when the interval has been synchronized;
			// otherwise the caller gets AnswerNotDefinedException instead of an empty list.
			if (!await IsTimeFrameSynchronized(intervalStartTime, intervalEndTime) && !dataObjectList.Objects.Any())
				throw new AnswerNotDefinedException();

			return dataObjectList;
		}

		[UsedImplicitly]
		public async Task<IDataObjectList> GetChildrenAsync(GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, ObjectTypeName parentObjectTypeName)
		{
			IDatabaseConnection connection = await GetConnectionAsync();
			string parentGuidString = parentGuid.ToString();
			string dependentType = dependentDataObjectTypeName.ToString();

			OpenSyncDataObject parentDataObject = await GetOpenSyncDataObject(parentGuid, parentObjectTypeName);
			// A missing or deleted parent gives an empty list without querying the children at
			// all.
			if (parentDataObject == null || parentDataObject.ChangeType == SyncOperationType.DELETE)
				return new DataObjectList(Array.Empty<IDataObject>());

			IReadOnlyList<OpenSyncDataObject> data = await connection.QueryAsync<OpenSyncDataObject>(dataObject => dataObject.ObjectTypeName == dependentType && dataObject.ParentGuid == parentGuidString);

			return _dataObjectUtil.CreateDataObjectList(data);
		}

		public async Task<DataObjectList> GetDossierListAsync(ObjectTypeName objectTypeName, GUID gguid, string searchTerm, IEnumerable<IQueryOrdering> orderBy, int page, int entriesPerPage, IEnumerable<ObjectTypeName> selectedObjectTypeNames = null)
		{
			DossierSettingsObject dossierSettings = _session.Settings.Dossier;
			List<ObjectTypeName> selectedObjectTypes = selectedObjectTypeNames?.ToList();
			// A null or empty selection falls back to the dossier settings' AvailableObjectTypes,
			// and if those are also empty the result is an empty list.
			if (selectedObjectTypes == null || !selectedObjectTypes.Any())
			{
				IReadOnlyCollection<ObjectTypeName> possibleObjectTypes = dossierSettings.AvailableObjectTypes;
				if (possibleObjectTypes == null || !possibleObjectTypes.Any())
					return new DataObjectList(Array.Empty<IDataObject>());

				selectedObjectTypes = possibleObjectTypes.ToList();
			}

			// Links are keyed by the target's "ObjectTypeName.Guid" and only the first link per
			// key is kept, so a target reached by several links appears once.
			List<LinkResultObject> linkResults = (await _linkDatabaseHandler.LoadLinks(objectTypeName, gguid, selectedObjectTypes))
				.GroupBy(linkResult => $"{linkResult.Target.ObjectTypeName}.{linkResult.Target.Guid}")
				.Select(linkResultGroup => linkResultGroup.First())
				.ToList();

			IEnumerable<IDataObject> dataObjects = (await GetLinkedDataObjects(linkResults))
				.Select(linkedDataObject => _localCalculators.DossierDataObjects.CreateDossierDataObject(linkedDataObject.DataObject));

			string trimmedSearchTerm = searchTerm?.Trim();
			// A blank or whitespace-only search term, or a lone "%", skips the keyword search and
			// keeps every dossier object.
			IEnumerable<IDataObject> filteredDataObjects = string.IsNullOrEmpty(trimmedSearchTerm) || trimmedSearchTerm == "%" ? dataObjects : SearchDataObjects(dataObjects, FieldNames.Keyword, trimmedSearchTerm);
			IEnumerable<IQueryOrdering> useOrderings = orderBy ?? DossierDefaultOrdering;
			// Pages count from 1: page 3 with 20 entries per page skips 40 objects and takes the
			// next 20, while page 1 skips none.
			return new DataObjectList(Order(filteredDataObjects, useOrderings, (dataObject, fieldName) => dataObject.GetField(fieldName)).Skip((entriesPerPage * (page - 1))).Take(entriesPerPage));
		}

		public async Task<IReadOnlyList<OpenSyncDataObject>> GetAllOpenSyncDataObjects(ObjectTypeName objectTypeName)
		{
			IDatabaseConnection connection = await GetConnectionAsync();
			string objectTypeNameString = objectTypeName.ToString();
			// Only records of the given type whose FavorizationState is nonzero are returned.
			return await connection.QueryAsync<OpenSyncDataObject>(data => data.ObjectTypeName == objectTypeNameString && data.FavorizationState != 0);
		}
	}
}
