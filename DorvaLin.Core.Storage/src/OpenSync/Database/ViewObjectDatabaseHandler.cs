using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Synchronization.Operation;
using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
	public class ViewObjectDatabaseHandler : OpenSyncDatabaseHandlerBase, IViewObjectDatabaseHandler
	{
		public ViewObjectDatabaseHandler(IDatabaseRepository databaseRepository) : base(databaseRepository)
		{
		}

		public async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName)
		{
			var syncViewList = await GetOpenSyncViews(objectTypeName);

			// An empty query gives an empty list rather than converting nothing.
			return new ViewObjectList(syncViewList.Any() == false
				? Array.Empty<IViewObject>()
				: ConvertToViewObjects(syncViewList).Cast<IViewObject>().ToList());
		}

		/// <summary>
		///     Gets guids of records contained in view.
		/// </summary>
		/// <param name="objectTypeName">Type name of view.</param>
		/// <param name="gguid">Guid of view.</param>
		/// <param name="searchTerm">A search term for the record's searchable fields.</param>
		/// <returns>Collection of record guids.</returns>
		public async Task<IEnumerable<GUID>> GetRecordGuidsInView(
			ObjectTypeName objectTypeName, GUID gguid, string? searchTerm)
		{
			var recordGuidsAsStrings = await GetRecordGuidStringsInView(objectTypeName, gguid, searchTerm);
			return recordGuidsAsStrings.Select(guid => new GUID(guid));
		}

		/// <summary>
		///     Gets guids of records contained in view.
		/// </summary>
		/// <param name="objectTypeName">Type name of view.</param>
		/// <param name="gguid">Guid of view.</param>
		/// <param name="page">The requested record page.</param>
		/// <param name="entriesPerPage">The number of record-GUIDs per page.</param>
		/// <param name="searchTerm">A search term for the record's searchable fields.</param>
		/// <returns>Collection of record guids.</returns>
		public async Task<IEnumerable<GUID>> GetRecordGuidsInView(
			ObjectTypeName objectTypeName, GUID gguid, int page, int entriesPerPage, string searchTerm)
		{
			// Page numbers start at 1: page 3 with 20 entries per page skips 40 and takes up to
			// 20. Paging is applied after search filtering, so pages count only matching records.
			var recordGuidsAsStrings = await GetRecordGuidStringsInView(objectTypeName, gguid, searchTerm);
			var recordGuids = recordGuidsAsStrings
				.Skip(entriesPerPage * (page - 1))
				.Take(entriesPerPage)
				.Select(guid => new GUID(guid));

			return recordGuids;
		}

		private async Task<IEnumerable<string>> GetRecordGuidStringsInView(
			ObjectTypeName objectTypeName, GUID gguid, string? searchTerm)
		{
			var syncView = await GetOpenSyncView(objectTypeName, gguid);
			if (syncView == null)
			{
				return Enumerable.Empty<string>();
			}

			// The view row stores its record guids as a JSON list of strings, in the order used
			// for paging.
			var recordGuids = EntityJsonConverter.Deserialize<List<string>>(syncView.RecordGuids);
			if (IsFilteringSearchTerm(searchTerm))
			{
				// Only guids already in the view survive, so search never adds records that the
				// view does not list.
				recordGuids = await KeepGuidOfDataObjectsMatchingSearchTerm(
					recordGuids, objectTypeName, searchTerm!);
			}

			return recordGuids;
		}

		public async Task<ViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID guid)
		{
			var syncView = await GetOpenSyncView(objectTypeName, guid);
			if (syncView == null)
			{
				// Unlike the record guid lookup, which returns nothing for a missing view, this
				// throws.
				throw new OfflineNotFoundException();
			}

			return syncView.ToViewObject();
		}

		/// <summary>
		/// Server-confirmed operations either clear the pending change of a favorized view or
		/// delete the view; only favorized views are kept offline after confirmation.
		/// </summary>
		public async Task AcknowledgeViewOperations(IEnumerable<SyncOperationBase> viewOperations)
		{
			var viewsToRemove = new List<string>();
			foreach (var viewOperation in viewOperations)
			{
				// Looks up by guid alone, since operations carry no object type; a missing row
				// has nothing left to acknowledge and is skipped.
				var syncView = await GetOpenSyncView((GUID) viewOperation.RecordId);
				if (syncView == null)
				{
					continue;
				}
				if (syncView.FavorizationState == FavorizationState.Favorized)
				{
					await ResetViewChanges(syncView);
				}
				else
				{
					viewsToRemove.Add(syncView.Guid);
				}
			}

			// Removal runs once after the loop so all non-favorized views go in a single delete.
			await RemoveViews(viewsToRemove);
		}

		public async Task StoreViews(IEnumerable<IViewObject> views)
		{
			var connection = await GetConnectionAsync();
			var syncViews = ConvertToOpenSyncViews(views);
			// Insert-or-replace overwrites stored rows with the same key, replacing any pending
			// change data they held.
			await connection.InsertOrReplaceAllAsync(syncViews);
		}

		public async Task UpdateViewObject(IViewObject viewObject)
		{
			var connection = await GetConnectionAsync();
			// A view not yet stored is built from the given object, so the update always ends with
			// a row being written.
			var syncView = await GetOpenSyncView(viewObject.ObjectTypeName, viewObject.GGUID) ??
			               viewObject.ToOpenSyncView();

			// When a favorite is still being favorized and stays a favorite, the in-progress state
			// is kept rather than overwritten; otherwise the state follows IsFavorite.
			bool shouldResetFavorizationState = syncView.FavorizationState ==
			                                    FavorizationState.FavorizationInProgress &&
			                                    viewObject.IsFavorite;
			if (shouldResetFavorizationState)
			{
				syncView.FavorizationState = FavorizationState.FavorizationInProgress;
			}
			else
			{
				bool isFavorite = viewObject.IsFavorite;
				syncView.FavorizationState = isFavorite.ToFavorizationState();
			}

			// An offline change whose stored delta has the opposite IsFavorite means this update
			// undoes it, so the pending change is cleared instead of being replaced by a new one.
			if (syncView.ChangeType == SyncOperationType.ModifiedOffline)
			{
				var changeDelta = EntityJsonConverter.Deserialize<SyncChangeDelta>(syncView.ChangeDelta);
				if (changeDelta.IsFavorite != viewObject.IsFavorite)
				{
					syncView.ChangeType = SyncOperationType.NothingChanged;
					syncView.ChangeDelta = string.Empty;
					// Content is not rewritten on this path, so the stored content keeps its state
					// from before the undone change.
					await connection.InsertOrReplaceAsync(syncView);
					return;
				}
			}

			// Any other update, including one for a newly built view, becomes a pending offline
			// modification carrying the new delta and full content.
			syncView.ChangeType = SyncOperationType.ModifiedOffline;
			syncView.ChangeDelta = EntityJsonConverter.Serialize(viewObject.ToChangeDelta(), null);
			syncView.Content = EntityJsonConverter.Serialize(viewObject, null);
			await connection.InsertOrReplaceAsync(syncView);
		}

		public async Task RemoveViews(IEnumerable<string> viewGuids)
		{
			var connection = await GetConnectionAsync();
			// An empty guid list deletes nothing.
			await connection.DeleteAsync<OpenSyncView>(view => viewGuids.Contains(view.Guid));
		}

		/// <summary>
		///     Gets the favorization state of the specified view.
		/// </summary>
		/// <param name="objectTypeName">Type name of the view.</param>
		/// <param name="viewGuid">The unique identifier of the view.</param>
		/// <returns></returns>
		public async Task<FavorizationState> GetViewFavorizationState(ObjectTypeName objectTypeName, GUID viewGuid)
		{
			var syncView = await GetOpenSyncView(objectTypeName, viewGuid);
			// A view absent from the database counts as not favorized.
			return syncView?.FavorizationState ?? FavorizationState.NotFavorized;
		}

		public async Task SetViewFavorizationState(
			ObjectTypeName objectTypeName, GUID guid, FavorizationState favorizationState)
		{
			var connection = await GetConnectionAsync();

			// The skeleton carries only the view id, so a view created here has no content until a
			// later update or store.
			var viewObject = CreateViewObjectSkeleton(objectTypeName, guid);
			var syncView = await SafeGetOpenSyncView(viewObject);
			// Only the favorization state is changed; a stored view keeps its change type, delta
			// and content.
			syncView.FavorizationState = favorizationState;
			await connection.InsertOrReplaceAsync(syncView);
		}

		/// <summary>
		///     Gets the views that are currently in the offline database and favorized.
		/// </summary>
		/// <param name="objectTypeName">Object type name of the favorites view.</param>
		/// <returns>Collection of view GUIDs that are favorized and their current favorization state.</returns>
		public async Task<IDictionary<GUID, FavorizationState>> GetStateOfViewFavorites(ObjectTypeName objectTypeName)
		{
			var syncViews = await GetOpenSyncViews(objectTypeName);
			// Views in any state other than NotFavorized are returned, including ones still being
			// favorized.
			return syncViews
				.Where(syncView => syncView.FavorizationState != FavorizationState.NotFavorized)
				.ToDictionary(
					syncView => (GUID) syncView.Guid,
					syncView => syncView.FavorizationState);
		}

		/// <summary>
		/// Gets the number of views in the database that are marked as offline favorites
		/// </summary>
		/// <returns>Total number of favorized views</returns>
		public async Task<int> GetOfflineViewCount()
		{
			var connection = await GetConnectionAsync();
			// Only fully favorized views are counted; views still being favorized are left out.
			return await connection.CountAsync<OpenSyncView>(view => view.FavorizationState == FavorizationState.Favorized);
		}

		/// <summary>
		///     Creates a view object with the provided object type name and a guid.
		/// </summary>
		/// <param name="objectTypeName">Object type name of the view.</param>
		/// <param name="guid">Guid of the view.</param>
		/// <returns>View object with additional unique identifier.</returns>
		private IViewObject CreateViewObjectSkeleton(ObjectTypeName objectTypeName, GUID guid)
		{
			// Just create an empty object listing with the 'viewid' field set.
			var viewObject = new ViewObject(objectTypeName);
			viewObject.SetField(FieldNames.ViewObject.Viewid, guid);
			return viewObject;
		}

		/// <summary>
		/// Ensures a row exists before returning it; a missing view is first stored as a skeleton
		/// so callers can set state on it.
		/// </summary>
		private async Task<OpenSyncView> SafeGetOpenSyncView(IViewObject view)
		{
			var syncView = await GetOpenSyncView(view.ObjectTypeName, view.GGUID);
			if (syncView == null)
			{
				await StoreView(view);
			}

			// Queried again after the store so the returned row is the one actually persisted.
			syncView = await GetOpenSyncView(view.ObjectTypeName, view.GGUID);
			return syncView;
		}

		private async Task StoreView(IViewObject view)
		{
			var connection = await GetConnectionAsync();
			var syncView = view.ToOpenSyncView();
			await connection.InsertOrReplaceAsync(syncView);
		}

		/// <summary>
		///     Gets objects with the provided object type name.
		/// </summary>
		/// <param name="objectTypeName">Object type name of the view.</param>
		/// <returns><see cref="OpenSyncView" />s with the provided object type name.</returns>
		private async Task<IReadOnlyList<OpenSyncView>> GetOpenSyncViews(ObjectTypeName objectTypeName)
		{
			var connection = await GetConnectionAsync();
			var objectTypeNameString = objectTypeName.ToString();
			var openSyncViews =
				await connection.QueryAsync<OpenSyncView>(view => view.ObjectTypeName == objectTypeNameString);
			return openSyncViews;
		}

		private static List<ViewObject> ConvertToViewObjects(IReadOnlyList<OpenSyncView> openSyncViews) =>
			openSyncViews.Select(view => view.ToViewObject()).ToList();

		private static List<OpenSyncView> ConvertToOpenSyncViews(IEnumerable<IViewObject> viewObjects) =>
			viewObjects.Select(view => view.ToOpenSyncView()).ToList();

		/// <summary>
		///     Gets object with the provided object type name and Guid.
		/// </summary>
		/// <param name="objectTypeName">Object type name of the view.</param>
		/// <param name="gguid">Guid of view.</param>
		/// <returns>View with the provided object type name and Guid, or null.</returns>
		private async Task<OpenSyncView?> GetOpenSyncView(ObjectTypeName objectTypeName, GUID gguid)
		{
			var objectTypeNameString = objectTypeName.ToString();
			var guidAsString = gguid.ToString();
			var connection = await GetConnectionAsync();
			// Matches on both type and guid, so the same guid under another object type is not
			// returned.
			var openSyncView = await connection.QueryFirstOrDefaultAsync<OpenSyncView>(
				view => view.ObjectTypeName == objectTypeNameString && view.Guid.Equals(guidAsString));
			return openSyncView;
		}

		/// <summary>
		///     Gets view with the provided Guid.
		/// </summary>
		/// <param name="gguid">Guid of view.</param>
		/// <returns>View with the provided Guid, or null.</returns>
		private async Task<OpenSyncView?> GetOpenSyncView(GUID gguid)
		{
			var guidAsString = gguid.ToString();
			var connection = await GetConnectionAsync();
			// Matches on guid only and returns the first row if several types share it.
			var openSyncView = await connection.QueryFirstOrDefaultAsync<OpenSyncView>(
				view => view.Guid.Equals(guidAsString));
			return openSyncView;
		}

		private async Task ResetViewChanges(OpenSyncView view)
		{
			var connection = await GetConnectionAsync();
			view.ChangeType = SyncOperationType.NothingChanged;
			// Clearing the delta together with the change type keeps the row from being sent
			// again.
			view.ChangeDelta = string.Empty;

			await connection.InsertOrReplaceAsync(view);
		}

		private async Task<List<string>> KeepGuidOfDataObjectsMatchingSearchTerm(
			List<string> recordGuids, ObjectTypeName objectTypeName, string searchTerm)
		{
			var connection = await GetConnectionAsync();

			var filteredSearchDataObjects = await connection.FullTextSearchAsync<OpenSyncSearchDataObject>(searchTerm);
			var recordGuidsThatMatchSearch = filteredSearchDataObjects
				.Where(result => (ObjectTypeName) result.ObjectTypeName == objectTypeName)
				.Select(result => result.Guid.ToString());

			// Intersect keeps the view's order and drops duplicate guids.
			return recordGuids.Intersect(recordGuidsThatMatchSearch).ToList();
		}

		/// <summary>
		/// Empty, whitespace-only or lone wildcard terms mean no filtering, so the whole view is
		/// returned instead of passing a bare wildcard to full-text search.
		/// </summary>
		private static bool IsFilteringSearchTerm(string? searchTerm)
		{
			// SQLite full-text search seems to reserve this as the "greedy-search" token:
			// https://www.sqlite.org/fts5.html#fts5_match_operator
			const char greedyMatchToken = '*';

			// A wildcard of any length ('%') is not supported, although similarly intended to to 'greedy-search'.
			const char greedyMatchTokenAlt = '%';

			return !string.IsNullOrWhiteSpace(searchTerm)
			       && searchTerm != greedyMatchToken.ToString()
			       && searchTerm != greedyMatchTokenAlt.ToString();
		}
	}
}
