/*
 * Runs backend operations by wrapping each one in a REST call object and passing it to the shared
 * RunCallWithResultAsync or RunCallWithoutResultAsync helpers. RunPagedCallAsync takes a factory
 * that builds one call per page. It either fetches the single page the caller asked for or walks
 * pages of 100 until it reaches a short page, merging the objects into one list. The query and
 * smart-tag methods check ServerFeatureSet before building their calls. The two ExecuteCallAsync
 * methods hide the base versions and route the work back to them.
 */
namespace LorleRix.Backend
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DomainEntity;
    using DomainEntity.Property;
    using DomainEntity.Synchronization;
    using Exceptions;
    using Rest;
    using Rest.Calls;
    using Rest.Calls.PushNotifications;
    using Rest.Calls.Synchronization;
    using Rest.Calls.Tagging;

    #endregion

    /// <summary>
    /// Base class for online backends, that operates over HTTP/HTTPS.
    /// Contains generic code that is independent of the backend interface version.
    /// </summary>
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        #region Private Types

        /// <summary>
        /// RunPagedCallAsync calls this factory once for each page it needs, passing the page
        /// number and page size it wants, and sends the returned call.
        /// </summary>
        public delegate RestCall<DataObjectList> PagedDataObjectListRestCallFactory(int currentPage, int currentEntriesPerPage);

        #endregion Private Classes

        #region IOnlineBackend

        /// <summary>
        /// An entriesPerPage of -1 means "load everything", and in that case the page argument is
        /// ignored. Any other value, including zero, goes straight to the factory together with
        /// page, and only that one page is returned.
        /// </summary>
        public async Task<DataObjectList> RunPagedCallAsync(PagedDataObjectListRestCallFactory restCallFactory, int entriesPerPage, int page, CancellationToken? cancellationToken)
        {
            // if entriesPerPage equals -1 all objects are searched and accumulated by loading each page.
            if (entriesPerPage == -1)
            {
                // Page numbers start at 1 in the load-everything loop.
                var resultPage = 1;

                var result = new DataObjectList(Array.Empty<IDataObject>());
                IDataObjectList tempPage;
                // With 250 matching objects, the loop fetches page 1 (100 objects), page 2 (100)
                // and page 3 (50), then stops because 50 is less than 100. With exactly 200
                // objects it needs a third call that returns 0 objects before it stops.
                do
                {
                    // The page size of 100 here must match the 100 in the loop condition. If only
                    // one is changed, the loop either ends after the first page or never sees a
                    // short page until an empty one.
                    var restCall = restCallFactory(resultPage, 100);
                    tempPage = await RunCallWithResultAsync(restCall, cancellationToken);

                    result.AddRange(tempPage.Objects);

                    resultPage++;
                }
                while (tempPage.Objects.Count == 100);

                return result;
            }
            else
            {
                var restCall = restCallFactory(page, entriesPerPage);
                var result = await RunCallWithResultAsync(restCall, cancellationToken);

                return result;
            }
        }

        #endregion

        public async Task<ServerProperties> GetServerPropertiesAsync(IEnumerable<string> propertyGroups, CancellationToken? cancellationToken, string cachedEtag = null)
        {
            // cachedEtag defaults to null and is forwarded to the call helper unchanged.
            return await RunCallWithResultAsync(new GetServerPropertiesRestCall(propertyGroups), cancellationToken, cachedEtag);
        }

        public async Task MarkDataObjectAsRecentlyUsedAsync(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken)
        {
            var restCall = new MarkDataObjectAsRecentlyUsedRestCall(objectTypeName, gguid);

            await RunCallWithoutResultAsync(restCall, cancellationToken);
        }

        public async Task<IDataObjectList> QueryAsync(string query, int page, int entriesPerPage, bool excludePrivateForeignRecords, CancellationToken? cancellationToken)
        {
            // A null or empty query skips this check. Any other query must contain the
            // OBJECT_TYPE_FOR_CUSTOM_QUERY marker, or it is rejected before any request is sent.
            if (!string.IsNullOrEmpty(query) && !query.Contains("OBJECT_TYPE_FOR_CUSTOM_QUERY"))
            {
                throw new InvalidBackendArgumentException("Missing 'ObjectType' AS OBJECT_TYPE_FOR_CUSTOM_QUERY in query");
            }

            // ExcludePrivateForeignRecords is only true when the caller asks for it and the server
            // reports the feature as available. Otherwise it is sent as false without any error.
            var call = new QueryRestCall
            {
                Query = query,
                Page = page,
                EntriesPerPage = entriesPerPage,
                ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable,
            };

            var result = await RunCallWithResultAsync(call, cancellationToken);

            return result;
        }

        public async Task<IDataObjectList> RecalculateAsync(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid, CancellationToken? cancellationToken)
        {
            var call = new RecalculatePositionsRestCall(opportunityPositions, newValue, changedField, addressGuid);
            var result = await RunCallWithResultAsync(call, cancellationToken);

            return result;
        }

        public async Task RegisterPushNotificationsAsync(string framework, string deviceName, string deviceId, string token, CancellationToken? cancellationToken)
        {
            var call = new RegisterPushNotificationsRestCall(framework, deviceName, deviceId, token);
            await RunCallWithoutResultAsync(call, cancellationToken);
        }

        public async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed, bool includeMaxJournalId, bool includeIsFavorite, CancellationToken? cancellationToken)
        {
            // Delegates to the longer GetDataObject overload and passes null for its two extra
            // parameters.
            var dataObject = await GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, null, null, cancellationToken);

            return dataObject;
        }

        public async Task<SyncOperationSet> RequestActionsFromSynchronizationAsync(ISyncId syncId, int pageNumber, CancellationToken? cancellationToken)
        {
            // pageNumber goes into the call as given, and the server's SyncOperationSet is
            // returned unchanged. The counter-actions method below follows the same pattern.
            var restCall = new RequestActionsFromSynchronizationRestCall(syncId, pageNumber);

            var response = await RunCallWithResultAsync(restCall, cancellationToken);

            return response;
        }

        public async Task<SyncOperationSet> RequestCounterActionsFromSynchronizationAsync(ISyncId syncId, int pageNumber, CancellationToken? cancellationToken)
        {
            var restCall = new RequestCounterActionsFromSynchronizationRestCall(syncId, pageNumber);

            var response = await RunCallWithResultAsync(restCall, cancellationToken);

            return response;
        }

        /// <inheritdoc />
        public new async Task<T> ExecuteCallAsync<T>(RestCall<T> restCall, string ifNoneMatchEtag, CancellationToken? cancellationToken)
        {
            // Hides the base ExecuteCallAsync with the same signature and runs the call through it.
            var result = await base.ExecuteCallAsync(restCall, ifNoneMatchEtag, cancellationToken);

            return result;
        }

        /// <summary>
        /// Forwards to the three-argument ExecuteCallAsync with a null etag.
        /// </summary>
        public new async Task ExecuteCallAsync(RestCall restCall, CancellationToken? cancellationToken)
        {
            await ExecuteCallAsync(restCall, null, cancellationToken);
        }

        /// <inheritdoc />
        public async Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags, CancellationToken? cancellationToken)
        {
            // If the server lacks smart-tag support, this throws NotSupportedOnBackendException
            // before any request is made.
            if (!ServerFeatureSet.SmartTags.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // The call receives the object id as a string through an explicit cast of gguid. The
            // added and removed tag collections are passed through as given.
            await RunCallWithoutResultAsync(new SaveDataObjectSmartUserTagsRestCall(objectTypeName, (string)gguid, addedTags, removedTags), cancellationToken);
        }
    }
}
