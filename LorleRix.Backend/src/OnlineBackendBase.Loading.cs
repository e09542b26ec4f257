namespace LorleRix.Backend
{
    using DomainEntity;
    using DomainEntity.Description;
    using DomainEntity.Journal;
    using DomainEntity.Query;
    using DomainEntity.Tagging;
    using DomainEntity.Settings;
    using Exceptions;
    using Rest;
    using Rest.Calls;
    using Rest.Calls.Tagging;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    ///     Common base class for backends which communicate with the XrmServer using OwisAPI.
    /// </summary>
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <summary>
        ///     Loads the currency settings asynchronous.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="cachedEtag">The cached e-tag.</param>
        /// <exception cref="NotSupportedOnBackendException"></exception>
        /// <returns>CurrencySettingsObject or null</returns>
        public async Task<CurrencySettingsObject> LoadCurrencySettingsAsync(
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // The feature is checked before any request is sent. A server without currency
            // settings therefore fails fast with NotSupportedOnBackendException instead of calling
            // an endpoint it does not offer.
            if (!this.ServerFeatureSet.CurrencySettings.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // The cached e-tag is forwarded so the call can reuse a cached result.
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, as in every await in this class.
            return await RunCallWithResultAsync<CurrencySettingsObject>(new GetCurrencySettingsRestCall(), cancellationToken, cachedEtag).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Loads the dossier settings asynchronous.
        /// </summary>
        /// <param name="includePlusInfo">if set to <c>true</c> [include plus information].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="cachedEtag">The cached e-tag.</param>
        /// <returns>
        /// DossierSettingsObject or null
        /// </returns>
        public async Task<DossierSettingsObject> LoadDossierSettingsAsync(
            bool includePlusInfo = false,
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // The cast gives both branches of the conditional a common type. Without it, the two
            // concrete call classes have no conversion between them and the expression does not
            // compile. Only includePlusInfo selects the V7 call.
            RestCall<DossierSettingsObject> call = includePlusInfo
                ? (RestCall<DossierSettingsObject>)new GetDossierSettingsRestCallV7()
                : new GetDossierSettingsRestCall();

            return await RunCallWithResultAsync(call, cancellationToken, cachedEtag).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        ///     Loads the journal entries for a given data object.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="guid">The guid.</param>
        /// <param name="page">The page.</param>
        /// <param name="entriesPerPage">The entries per page.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     The entries in the journal
        /// </returns>
        /// <exception cref="NotSupportedOnBackendException"></exception>
        public async Task<JournalEntries> LoadDataObjectJournalAsync(ObjectTypeName objectTypeName, GUID guid, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
        {
            // The journal endpoint is optional on the server, so its absence is reported as
            // NotSupportedOnBackendException before any request is made.
            if (!this.ServerFeatureSet.DataObjectJournalEndpoint.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            var journalEntries = await this.RunCallWithResultAsync(
                new GetDataObjectJournalRestCall(objectTypeName, guid, page, entriesPerPage),
                cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return journalEntries;
        }

        /// <summary>
        ///     Loads the data objects asynchronous.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="smartTags">The smart tags.</param>
        /// <param name="query">The query.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="excludePrivateForeignRecords">if set to <c>true</c> [exclude private foreign records].</param>
        /// <param name="includeUncommittedRecords">if set to <c>true</c> [include uncommitted records].</param>
        /// <param name="page">The page.</param>
        /// <param name="entriesPerPage">The entries per page.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<DataObjectList> LoadDataObjectsAsync(
            ObjectTypeName objectTypeName,
            string searchTerm,
            IReadOnlyCollection<SmartTag> smartTags,
            DomainEntity.Query.Query query,
            IReadOnlyCollection<FieldName> fields,
            bool excludePrivateForeignRecords,
            bool includeUncommittedRecords,
            int page,
            int entriesPerPage,
            CancellationToken? cancellationToken = null)
        {
            // The two record flags are each ANDed with a server feature. If the server lacks that
            // feature, the caller's request is dropped and the query runs without it, rather than
            // throwing NotSupportedOnBackendException as the optional endpoints here do.
            return await GetPagedDataObjectListAsync(
                (effectivePage, effectiveEntriesPerPage) => new GetDataObjectListQueryRestCall(
                    this.SqlQueryBuilderFactory,
                    objectTypeName,
                    searchTerm,
                    smartTags,
                    query,
                    fields,
                    effectivePage,
                    effectiveEntriesPerPage)
                {
                    ExcludePrivateForeignRecords = excludePrivateForeignRecords && this.ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable,
                    IncludeUncommittedRecords = includeUncommittedRecords && this.ServerFeatureSet.CanQueryUncommittedDataObjects.IsAvailable
                },
                page,
                entriesPerPage,
                cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Loads the smart tags asynchronous.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="gguid">The gguid.</param>
        /// <param name="type">The type.</param>
        /// <param name="source">The source.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="cachedEtag">The cached e-tag.</param>
        public async Task<SmartTagList> LoadSmartTagsAsync(
            ObjectTypeName objectTypeName, 
            GUID gguid,
            SmartTagType? type = null,
            string source = null,
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // Smart tags are optional on the server. This guard makes callers handle
            // NotSupportedOnBackendException rather than a failed request.
            if (!this.ServerFeatureSet.SmartTags.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // Type and Source are passed through unchanged. Null for either is the default and
            // leaves that narrowing unset.
            var call = new GetDataObjectSmartTagsRestCall(objectTypeName, gguid)
            {
                Type = type,
                Source = source
            };

            return await this.RunCallWithResultAsync(call, cancellationToken, cachedEtag).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        ///     Loads the data objects by interval asynchronously.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="intervalStartTime">The interval start time.</param>
        /// <param name="intervalEndTime">The interval end time.</param>
        /// <param name="orderByField">The order by field.</param>
        /// <param name="fields">Fields to retrieve.</param>
        /// <param name="teamFilter">The filter by team.</param>
        /// <param name="limit">The maximum number of entries to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     The retrieved instances...
        /// </returns>
        public async Task<DataObjectList> LoadDataObjectsByIntervalAsync(
            ObjectTypeName objectTypeName,
            DateTime intervalStartTime,
            DateTime intervalEndTime,
            string orderByField,
            IReadOnlyCollection<FieldName> fields = null,
            TeamFilter teamFilter = null,
            int limit = int.MaxValue,
            CancellationToken? cancellationToken = null)
        {
            // Servers without paging on interval lists get one request for page 1, with the whole
            // limit as the page size. With the default limit of int.MaxValue, that single response
            // must carry every matching record.
            if (!this.ServerFeatureSet.PagingOnIntervalDataObjectLists.IsAvailable)
            {
                var call = this.CreateGetDataObjectsByIntervalRestCall(
                    objectTypeName,
                    intervalStartTime,
                    intervalEndTime,
                    orderByField,
                    1,
                    limit,
                    fields,
                    teamFilter);

                return await this.RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }

            // With paging available, the limit is handed over as the total to fetch, starting at
            // page 1. The lambda builds the call for whichever page and page size the paging
            // helper asks for, so the interval, ordering, fields and team filter stay the same on
            // every page.
            return await this
                .GetPagedDataObjectListAsync(
                    (page, entriesPerPage) => this.CreateGetDataObjectsByIntervalRestCall(
                        objectTypeName,
                        intervalStartTime,
                        intervalEndTime,
                        orderByField,
                        page,
                        entriesPerPage,
                        fields,
                        teamFilter),
                    1,
                    limit,
                    cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        ///     Loads dependent data objects asynchronous.
        /// </summary>
        /// <inheritdoc />
        public async Task<IDataObjectList> LoadDependentDataObjectsAsync(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            ObjectTypeName dependentDataObjectTypeName,
            CancellationToken? cancellationToken = null)
        {
            // No feature check is made here. This call is sent to every server regardless of its
            // feature set.
            var call = new GetDependentDataObjectsRestCall(
                parentObjectTypeName,
                parentGuid,
                dependentDataObjectTypeName);
            
            return await this.RunCallWithResultAsync(
                call,
                cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Loads the description asynchronous.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<DataObjectDescription> LoadDescriptionAsync(
            ObjectTypeName objectType,
            CancellationToken? cancellationToken = null)
        {
            // The call takes the object type as a string, so the explicit conversion is required
            // here. The same applies to the dossier call's type name and gguid.
            var getDescriptionRestCall = new GetDescriptionRestCall((string)objectType);
            
            return await this.RunCallWithResultAsync(getDescriptionRestCall, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        ///     Loads the distribution lists asynchronously.
        /// </summary>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="query">The query filter.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="smartTags">The smart tags.</param>
        /// <param name="addressGuid">The address unique identifier.</param>
        /// <param name="page">The requested page</param>
        /// <param name="entriesPerPage">The number of entries to retrieve per page.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <returns>The instances of the type 'DistributionList' which were found.</returns>
        public async Task<DataObjectList> LoadDistributionListsAsync(
            string searchTerm = null,
            DomainEntity.Query.Query query = null,
            IReadOnlyCollection<FieldName> fields = null,
            IReadOnlyCollection<SmartTag> smartTags = null,
            GUID addressGuid = null,
            int page = 1,
            int entriesPerPage = 10,
            CancellationToken? cancellationToken = null)
        {
            // Every filter may be null, because all parameters are optional. The defaults request
            // page 1 with 10 entries. The three serializers come from the backend so this call
            // encodes the query, team and smart tag filters the same way as other calls.
            var call = new GetDistributionListsRestCall(
                this.QueryFilterSerializer,
                this.TeamFilterSerializer,
                this.SmartTagFilterSerializer)
            {
                SearchTerm = searchTerm,
                Query = query,
                Page = page,
                EntriesPerPage = entriesPerPage,
                Fields = fields,
                SmartTags = smartTags,
                ContainsAddressGuid = addressGuid
            };

            var distributionListDataObjectList = await this.RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            return distributionListDataObjectList;
        }

        /// <summary>
        ///     Gets the dossier asynchronous.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="gguid">The gguid.</param>
        /// <param name="objectTypes">The object types.</param>
        /// <param name="page">The requested page</param>
        /// <param name="entriesPerPage">The number of entries to retrieve per page.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        /// <param name="orderBy">Allows to define an order (if supported).</param>
        /// <returns>
        ///     The data objects which are mentioned in the dossier.
        /// </returns>
        public async Task<DataObjectList> LoadDossierAsync(
            ObjectTypeName objectTypeName,
            GUID gguid,
            IEnumerable<ObjectTypeName> objectTypes = null,
            int page = 1,
            int entriesPerPage = 20,
            string searchTerm = null,
            CancellationToken? cancellationToken = null,
            IEnumerable<IQueryOrdering> orderBy = null)
        {
            // Without query-based dossiers, the older call is used. It has no OrderBy or
            // ExcludePrivateForeignRecords setting, so orderBy is ignored on such servers and
            // private foreign records are not filtered by this client.
            if (!this.ServerFeatureSet.DossierViaQuery.IsAvailable)
            {
                GetDossierRestCall getDossierRestCall = new GetDossierRestCall((string)objectTypeName, (string)gguid)
                {
                    ObjectTypes = objectTypes,
                    Page = page,
                    EntriesPerPage = entriesPerPage,
                    SearchTerm = searchTerm
                };

                return await this.RunCallWithResultAsync(getDossierRestCall, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }

            // On the query path, private foreign records are excluded whenever the server supports
            // it. Unlike LoadDataObjectsAsync, the caller has no switch to turn this off.
            var call = new GetDossierQueryRestCall(
                this.SqlQueryBuilderFactory,
                objectTypeName,
                gguid)
            {
                ObjectTypes = objectTypes,
                Page = page,
                EntriesPerPage = entriesPerPage,
                SearchTerm = searchTerm,
                OrderBy = orderBy,
                ExcludePrivateForeignRecords = this.ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
            };

            return await this.RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
