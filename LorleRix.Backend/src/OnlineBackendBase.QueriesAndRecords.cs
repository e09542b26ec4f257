/*
 * These are the server-side query and record operations of the online backend. Each public method
 * builds a REST call object, runs it through RunCallWithResultAsync or RunCallWithoutResultAsync,
 * and maps the reply into domain types. Many operations consult ServerFeatureSet first. Some throw
 * NotSupportedOnBackendException, some AND the caller's option with the feature's availability so
 * the server never sees an unsupported flag, and ArchiveMail falls back to ArchiveMailCompat.
 * Paged loads share LoadDataObjectsPagedAsync, which asks again for the last page when the
 * requested one lies past the end. Link queries then pass their source objects through
 * SqlQueryBuilderFactory.ConvertDataObjects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Synchronization;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings.Fields;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Tenancy;
using Newtonsoft.Json;

namespace LorleRix.Backend
{
    /// <summary>
    /// A backend working when connected to a server. Based on the `RestBackend`,
    /// this class also supports operation modes which only work when connected to servers.
    /// </summary>
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <summary>
        /// Reports the per-action outcomes of a synchronization run back to the server under the
        /// given sync id; nothing is returned to the caller.
        /// </summary>
        public async Task SendAcknowledgment(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null)
        {
            var call = new AcknowledgeActionsToSynchronization(syncId, results);
            await RunCallWithoutResultAsync(call, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Counterpart of SendAcknowledgment for counter actions; it has the same shape but builds
        /// a different call type.
        /// </summary>
        public async Task SendCounterAcknowledgement(ISyncId syncId, IEnumerable<SyncResult> results,
            CancellationToken? cancellationToken = null)
        {
            var call = new AcknowledgeCounterActionsToSynchronization(syncId, results);
            await RunCallWithoutResultAsync(call, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a page of data objects. This function provides robustness: if the page number
        /// exceeds the total page count, we return the last page.
        /// </summary>
        private async Task<DataObjectList> LoadDataObjectsPagedAsync(int page, int entriesPerPage,
            CancellationToken? cancellationToken, PagedDataObjectListRestCallFactory restCallFactory)
        {
            // Load the page requested
            var resultPage = new DataObjectList();
            // Declared outside the loop because its value from the last response decides whether
            // another request is needed.
            int pageCount;

            // Each pass checks the page count from the latest response, so if the total shrinks
            // between calls the request is repeated. For example, a request for page 7 with 4
            // reported pages is retried as page 4, which is then within bounds and ends the loop.
            // A count of 0 means an empty result and ends the loop at once, so that empty page is
            // returned.
            do
            {
                // The factory is called afresh on every pass so the retry is a new call carrying
                // the adjusted page number and the same filters.
                resultPage = await RunCallWithResultAsync(restCallFactory(page, entriesPerPage), cancellationToken).ConfigureAwait(false);
                pageCount = resultPage.PageInformation.TotalNumberOfPages;

                // Is the current page still within bounds?
                if ((page <= pageCount) || (pageCount == 0))
                    break;

                // No longer within the bounds of the actual result list.
                // Fall back to the last page and try to fetch that one instead.
                page = pageCount;
            } while (true);

            // Return the last entries successfully read.
            return resultPage;
        }

        /// <summary>
        /// Reads data objects which match a given query in a paged manner from the backend.
        /// The `SearchTerm` field  is either a normal text or it is a rich text query
        /// (XQL).
        /// </summary>
        public async Task<IDataObjectList> Query(string query, int page = 1, int entriesPerPage = 100,
            bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            // ExcludePrivateForeignRecords only reaches the server when the caller asked for it
            // and the server advertises the feature; otherwise it is silently false.
            var call = new ExecuteXqlQueryRestCall(query, page, entriesPerPage)
            {
                ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
            };
            // The XQL result is repackaged below rather than returned directly, so callers get a
            // DataObjectList holding at most entriesPerPage entries.
            var dataObjectList = await RunCallWithResultAsync<ExecuteXqlQueryResult>(call, cancellationToken).ConfigureAwait(false);

            // Map to backend's domains and return the result
            return new DataObjectList
            {
                // Prior to XRM 2015, the list returned has not been constrained (#3127).
                // To deal with this, we manually apply the entries per page from here on.
                SourceDataObjects = dataObjectList.SourceDataObjects.Take(entriesPerPage).ToList(),
                PageInformation = dataObjectList.PageInformation
            };
        }

        /// <summary>
        /// Delegates to the shared paging helper. The lambda captures the interval, ordering,
        /// fields and team filter, so only the page and page size change if a fallback to the last
        /// page occurs. The default ordering field is ret_intervalStart.
        /// </summary>
        public async Task<DataObjectList> LoadDataObjectsByInterval(ObjectTypeName objectTypeName,
            DateTime intervalStartTime, DateTime intervalEndTime, string orderByField = "ret_intervalStart",
            int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null,
            TeamFilter teamFilter = null, CancellationToken? cancellationToken = null)
        {
            // Run the call
            return await LoadDataObjectsPagedAsync(page, entriesPerPage, cancellationToken,
                (effectivePage, effectiveEntriesPerPage) =>
                    CreateGetDataObjectsByIntervalRestCall(objectTypeName, intervalStartTime, intervalEndTime,
                        orderByField, effectivePage, effectiveEntriesPerPage, fields, teamFilter)).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a page of data objects together with their link attributes.
        /// </summary>
        public async Task<LinkedDataObjectList> QueryLinkedDataObjects(ObjectTypeName targetObjectTypeName, string searchTerm,
            IReadOnlyCollection<SmartTag> smartTags, Query query, IReadOnlyCollection<FieldName> fields,
            GUID sourceGuid, ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, bool needsLinkAttributes,
            int page = 1, int entriesPerPage = 100, bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            // Run the call
            var dataObjectList = await LoadDataObjectsPagedAsync(page, entriesPerPage, cancellationToken,
                (effectivePage, effectiveEntriesPerPage) =>
                new GetDataObjectListQueryRestCall(SqlQueryBuilderFactory, targetObjectTypeName, searchTerm,
                                                   smartTags, query, fields, effectivePage, effectiveEntriesPerPage)
                {
                    LinkSourceDataObjectGuid = sourceGuid,
                    LinkSourceObjectTypeName = sourceObjectTypeName,
                    LinkQueryDescriptions = linkQueryDescriptions,
                    NeedsLinkAttributes = needsLinkAttributes,
                    ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable,
                    IncludeUncommittedRecords = includeUncommittedRecords && ServerFeatureSet.CanQueryUncommittedDataObjects.IsAvailable
                }).ConfigureAwait(false);

            // Post-process the list to compute primary addresses
            var sourceObjectList = await SqlQueryBuilderFactory.ConvertDataObjects(dataObjectList.SourceDataObjects)
                                                               .ConfigureAwait(false);

            // Only the source objects are replaced by their converted form; link table objects,
            // linked data objects and page information are passed through as the server returned
            // them.
            return new LinkedDataObjectList
            {
                SourceDataObjects = sourceObjectList.ToList(),
                LinkTableObjects = dataObjectList.LinkTableObjects,
                LinkDataObjects = dataObjectList.LinkDataObjects,
                PageInformation = dataObjectList.PageInformation
            };
        }

        /// <summary>
        /// Takes a list of link table entities and maps it to the given source entry,
        /// readjusting the direction where needed.
        /// </summary>
        protected static IReadOnlyCollection<LinkObject> MapLinkTableObjectToSourceEntry(IEnumerable<LinkTableObject> linkTableObjects, ObjectTypeName sourceObjectTypeName, GUID sourceGuid, LinkQueryDescription linkQueryDescription) =>
            linkTableObjects
                .Select(linkTableObject =>
                        linkTableObject.Left.ObjectTypeName ==
                            sourceObjectTypeName &&
                        linkTableObject.Left.Guid == sourceGuid
                            ? new LinkObject(linkTableObject.Left.ObjectTypeName,
                                             linkTableObject.Left.Guid, linkTableObject.Left.Role,
                                             linkTableObject.Right.ObjectTypeName,
                                             linkTableObject.Right.Guid, linkTableObject.Right.Role,
                                             linkTableObject.Direction.ToLinkDirection(), linkTableObject.Attribute)
                            : new LinkObject(linkTableObject.Right.ObjectTypeName,
                                             linkTableObject.Right.Guid, linkTableObject.Right.Role,
                                             linkTableObject.Left.ObjectTypeName,
                                             linkTableObject.Left.Guid, linkTableObject.Left.Role,
                                             linkTableObject.Direction.Reverse().ToLinkDirection(),
                                             linkTableObject.Attribute))
                .Where((linkObject) => linkObject.Direction == linkQueryDescription.Direction.Value)
                .ToList();

        /// <summary>
        /// Groups the aggregated values by a single field and restricts them to records linked to
        /// the given object. The linked type is converted with ToDataObjectType before it goes into
        /// the call.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName,
            FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName,
            ObjectTypeName linkedToType, GUID linkedToGguid,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query = null,
            bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            // Run the call
            var call = new GetAggregatedDataObjectsByLinkRestCall(SqlQueryBuilderFactory, objectTypeName,
                aggregationFieldName, aggregation, groupByFieldName, linkedToType.ToDataObjectType(), linkedToGguid, linkQueryDescriptions, query)
            {
                ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
            };
            // The call's result is enumerated as key/value pairs, one per group.
            var result = await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);

            // Keys are kept as they are and each value is cast to decimal, because
            // GroupedValueList is built from decimal pairs.
            return new GroupedValueList(result.Select(pair => KeyValuePair.Create(pair.Key, (decimal)pair.Value)));
        }

        /// <summary>
        /// Overload that defines groups by a collection of query filters instead of a group-by
        /// field; otherwise it follows the same flow and conversion as the field-based version.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName,
            FieldName aggregationFieldName, GroupedValueAggregation aggregation,
            IReadOnlyCollection<IQueryFilter> groupFilters, ObjectTypeName linkedToType, GUID linkedToGguid,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query = null,
            bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            // Run the call
            var call = new GetAggregatedDataObjectsByFiltersRestCall(SqlQueryBuilderFactory, objectTypeName,
                aggregationFieldName, aggregation, groupFilters, linkedToType.ToDataObjectType(), linkedToGguid, linkQueryDescriptions, query)
            {
                ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
            };
            var result = await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);

            return new GroupedValueList(result.Select(pair => KeyValuePair.Create(pair.Key, (decimal)pair.Value)));
        }

        /// <summary>
        /// No cancellation token is accepted here, so the call runs without one.
        /// </summary>
        public async Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids)
        {
            try
            {
                // The REST call takes string identifiers, so the list GUID is cast and each
                // address GUID is turned into its string form.
                var call = new AddAddressToDistributionListRestCall((string)distributionListGuid, addressGuids.Select(g => g.ToString()));

                await RunCallWithoutResultAsync(call).ConfigureAwait(false);
            }
            catch (BackendException ex) when (!(ex is NoConnectionException))
            {
                // Backend failures are rewrapped as a distribution-list-specific exception, with
                // the original as the inner exception. NoConnectionException is excluded by the
                // filter so connectivity problems surface unchanged.
                throw new DistributionListAddContactFailedException(ex);
            }
        }

        public async Task AddAddressToDistributionList(GUID distributionListGuid,
            IEnumerable<GUID> addressGuids)
        {
            // Materializes the sequence and delegates to the params overload, so both overloads
            // share the same exception wrapping.
            await AddAddressToDistributionList(distributionListGuid, addressGuids.ToArray()).ConfigureAwait(false);
        }

        /// <summary>
        /// The mail is archived in two steps, upload and then import. The timeout, when given,
        /// applies to each server call separately.
        /// </summary>
        public async Task<GUID> ArchiveMail(Stream emlContent, ForeignEditPermission foreignEditPermission,
            CancellationToken? cancellationToken = null, TimeSpan? timeout = null)
        {
            // Check if the server supports IncomingMails
            if (!ServerFeatureSet.IncomingMails.IsAvailable)
            {
                // Servers without IncomingMails support take the compatibility path, and the
                // upload/import sequence below is skipped entirely.
                return await ArchiveMailCompat(emlContent, foreignEditPermission, cancellationToken, timeout).ConfigureAwait(false);
            }

            // Upload file
            UploadFileRestCall call;
            // The utils object is disposed once the upload finishes; it is needed only to obtain
            // the upload session.
            using (var utils = CreateBackendUtils())
            {
                call = new UploadFileRestCall
                {
                    UploadSession = await utils.GetUploadSessionAsync().ConfigureAwait(false),
                    Content = emlContent
                };
                // The upload has to finish before the import is built, because the import refers
                // to the file name read from this call afterwards.
                await RunCallWithoutResultAsync(call, cancellationToken, timeout).ConfigureAwait(false);
            }

            // Import mail
            var importCall = new ImportMailCallV2 { UploadedFileName = call.FileName, ForeignEditPermission = foreignEditPermission.ToString() };
            // Returns the GUID produced by the server's import of the uploaded file.
            return await RunCallWithResultAsync(importCall, cancellationToken, timeout).ConfigureAwait(false);
        }

        public async Task<DataObjectTag> ConvertDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, CancellationToken? cancellationToken = null)
        {
            // The REST call takes plain strings, so type names and GUID are cast before being
            // passed.
            var call = new ConvertDataObjectRestCall((string)sourceObjectTypeName, (string)sourceGuid, (string)targetObjectTypeName);

            var result = await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);
            // Only the tag of the converted record is returned, not the full record.
            return result.ConvertedDataObjectTag;
        }

        /// <summary>
        /// Asks the server for a copy, optionally including links and permissions. The result is
        /// returned as an in-memory DataObject; CommitDuplicatedDataObject is the method that sends
        /// it back to be committed.
        /// </summary>
        public async Task<IDataObject> DuplicateDataObject(ObjectTypeName objectTypeName, GUID guid,
            bool copyLinks, bool copyPermissions, CancellationToken? cancellationToken = null)
        {
            if (!ServerFeatureSet.DuplicateDataObject.IsAvailable)
            {
                // Thrown before any network call when the server does not advertise duplication
                // support.
                throw new NotSupportedOnBackendException();
            }

            var call = new DuplicateDataObjectRestCall(objectTypeName, guid, copyLinks, copyPermissions);

            var result = await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);

            // The returned JSON object is turned into a property dictionary so the DataObject
            // carries the copy's field values under the new type name and GUID.
            return new DataObject(result.TargetObjectTypeName, result.TargetGuid, jsonProperties: result.TargetObject.ToObject<Dictionary<string, JsonProperty>>());
        }

        public async Task<DataObjectTag> CommitDuplicatedDataObject(IDataObject dataObject,
            CancellationToken? cancellationToken = null)
        {
            // A single object is committed, so one tag is expected in the reply.
            var call = new CommitDataObjectsRestCall(dataObject);

            var result = await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);

            // Takes the first tag. If the server returns none, ElementAt throws rather than
            // returning null.
            return result.DataObjectTags.ElementAt(0);
        }

        /// <summary>
        /// Available only when the server supports activating and deactivating contact persons. The
        /// returned list holds the GUIDs the server reports as failed, so a partial success is not
        /// an exception.
        /// </summary>
        public async Task<FailedGuidList> ActivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null)
        {
            if (!ServerFeatureSet.ActivateDeactivateContactPersons.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            var call = new ActivateContactPersonsRestCall(companyGuid);

            return await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors ActivateContactPersons with the deactivate call; it has the same feature gate
        /// and the same failed-GUID result.
        /// </summary>
        public async Task<FailedGuidList> DeactivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null)
        {
            if (!ServerFeatureSet.ActivateDeactivateContactPersons.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            var call = new DeactivateContactPersonsRestCall(companyGuid);

            return await RunCallWithResultAsync(call, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Registers push notifications endpoint (PN) on the online backend.
        /// </summary>
        public async Task RegisterPushNotifications(string framework, string deviceName, string deviceId, string token, CancellationToken? cancellationToken = null)
        {
            // The four strings are passed to the call unchanged; this method does not validate
            // them.
            var call = new RegisterPushNotificationsRestCall(framework, deviceName, deviceId, token);

            await RunCallWithoutResultAsync(call, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Unregisters push notifications endpoint (PN) on the online backend.
        /// </summary>
        public async Task UnregisterPushNotifications(string framework, string token, CancellationToken? cancellationToken = null)
        {
            // Unregistration identifies the endpoint by framework and token only, not by device
            // name or id.
            var call = new UnregisterPushNotificationsRestCall(framework, token);

            await RunCallWithoutResultAsync(call, cancellationToken).ConfigureAwait(false);
        }
    }
}
