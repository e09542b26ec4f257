/*
 * Reads product lists, single records, calendar durations and currency and country settings for a
 * backend that combines an online server with a local store. Each WithFallback method goes
 * straight to the local store when OfflineModeEnabled is set. Otherwise it calls the server path
 * first and repeats the same request locally only when that call throws NoConnectionException.
 * Records read locally pass through GetDataObjectOnlyFromOffline, which converts their ETag to the
 * backend record form. Currency and country settings are requested from the online backend through
 * GetMetadataAsync.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        public async Task<IDataObjectList> GetAvailableProductsWithFallback(string searchTerm, Query query, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
		{
			// In offline mode no server call is attempted, so there is no wait for a connection
			// failure.
			if (OfflineModeEnabled)
			{
				return await _localBackend.GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken);
			}

			// Always try to load from server first
			try
			{
				// Only NoConnectionException triggers the local read; any other exception from the
				// server call reaches the caller unchanged.
				return await GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken);
			}
			catch (NoConnectionException)
			{
				// Fallback
				return await _localBackend.GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken);
			}
		}

        public async Task<IDataObject> GetDataObjectOnlyFromOffline(
			ObjectTypeName objectTypeName,
			GUID gguid,
			bool tagAsRecentlyUsed,
			bool includeMaxJournalId,
			bool includeIsFavorite,
			IReadOnlyCollection<FieldName> fields,
			CancellationToken? cancellationToken = null)
		{
			// A null cached ETag is passed, so the local store is given no ETag to compare
			// against. The ETag read from the local record is then converted from the sync record
			// form to the backend record form, the form used elsewhere in the backend.
			var dataObject = await _localBackend.GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, null, cancellationToken);
			((IETagObject)dataObject).ETag = ConvertSyncRecordEtagToBackendRecordEtag(((IETagObject)dataObject).ETag);

			return dataObject;
		}

        /// <summary>
        /// In offline mode a record the server cannot be reached for is read from the local store, as the lists are
        /// (a record saved offline is read back so).
        /// </summary>
        public override async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false, bool includeIsFavorite = false, IReadOnlyCollection<FieldName> fields = null,
            string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            try
            {
                // The base call is the server path; a local read is considered only if it throws
                // NoConnectionException.
                return await base.GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cachedEtag, cancellationToken);
            }
            catch (NoConnectionException) when (OfflineModeEnabled)
            {
                // Because of the exception filter, this local read happens only while offline mode
                // is enabled; otherwise NoConnectionException propagates to the caller.
                return await GetDataObjectOnlyFromOffline(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cancellationToken);
            }
        }

        public async Task<IDataObject> GetDataObjectWithFallback(
			ObjectTypeName objectTypeName,
			GUID gguid,
			bool tagAsRecentlyUsed,
			bool includeMaxJournalId,
			bool includeIsFavorite,
			IReadOnlyCollection<FieldName> fields,
			string cachedEtag,
			CancellationToken? cancellationToken = null)
		{
			// This method will fallback to offline values if the server call fails with 
			// NoConnectionException. For cases where this is not desired use GetDataObject (without Fallback). 

			if (OfflineModeEnabled)
			{
				// GetDataObject is skipped entirely here, so offline reads never touch the server.
				return await GetDataObjectOnlyFromOffline(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cancellationToken);
			}

			// Always try to load from server first
			try
			{
				// Offline mode is off at this point, so the override's exception filter does not
				// match and a NoConnectionException reaches the catch below.
				var result = await GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cachedEtag, cancellationToken);

				// Only a full read with no field list refreshes the local copy. The refresh is not
				// awaited, so the result is returned without waiting for the local write.
				if (fields == null)
				{
					// Update unset fields in local backend
					_localBackend.RefreshDataObject(result, null, false).Forget();
				}

				// We resolve the favorite states locally if the server doesn't support the "IsFavorite" related requests
				if(!_availabilitySet.FavoriteHandlingOnServerAvailable)
				{
					await SetIsFavorite(objectTypeName, gguid, result);
				}

				return result;
			}
			catch (NoConnectionException)
			{
				// Fallback
				return await GetDataObjectOnlyFromOffline(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cancellationToken);
			}
		}

		public override async Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			// The online backend is wrapped in GetMetadataAsync; this method has no branch of its
			// own that reads from the local store.
			var settings = await GetMetadataAsync(() => _onlineBackend.GetCurrencySettings(cachedEtag, cancellationToken));
			return settings;
		}

		public async Task<CalendarDuration> GetCalendarDurationWithFallback(DateTime startDate,
			DateTime endDate,
			CancellationToken? cancellationToken = null)
		{
			// Same order as the product list: offline mode reads locally, otherwise the server is
			// tried first.
			if (OfflineModeEnabled)
			{
				return await _localBackend.GetCalendarDuration(startDate, endDate, cancellationToken);
			}

			// Always try to load from server first
			try
			{
				return await GetCalendarDuration(startDate, endDate, cancellationToken);
			}
			catch (NoConnectionException)
			{
				// Fallback
				return await _localBackend.GetCalendarDuration(startDate, endDate, cancellationToken);
			}
		}

		public override async Task<CountrySettingsObject
			> GetCountrySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			var settings = await GetMetadataAsync(() => _onlineBackend.GetCountrySettings(cachedEtag, cancellationToken));
			return settings;
		}
	}
}
