/*
 * Implements the IOnlineBackend members of this partial class. Each one either forwards to the
 * matching ...Async member of the class, sometimes reordering arguments, or builds a REST call
 * object and hands it to RunCallWithResultAsync or RunCallWithoutResultAsync. Many getters also
 * pass a cached ETag to that runner. ServerFeatureSet decides whether some endpoints are called at
 * all, which otherwise throw NotSupportedOnBackendException, and which optional request flags stay
 * set. Record lists are read page by page through call factories: one private helper sends a
 * single request per page, and another builds a larger page from several fixed-size server pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Crafty.ContentPackages;
using LorleRix.Backend.Rest.Calls.PushNotifications;
using LorleRix.Backend.Rest.Calls.Synchronization;
using LorleRix.Backend.Rest.Calls.Tagging;
using LorleRix.Backend.Rest.Calls.Crafty.Settings;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Tagging;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend
{
    /// <summary>
    /// The members of IOnlineBackend that only the left-out pieces (OnlineBackendBase.Metadata, .CraftyAndSync, .QueriesAndRecords,
    /// OnlineBackend.Abstract) declared, joined to what the current pieces hold under their own
    /// names (the ...Async members) or to the REST calls of this part.
    /// </summary>
    public abstract partial class OnlineBackendBase
    {
        /// <summary>
        /// Forwards to InitializeSynchronizationAsync with the same arguments; when no type is
        /// given, a full synchronization is requested.
        /// </summary>
        public async Task<ISyncConfiguration> InitializeSynchronization(ISyncId syncId, SyncType type = SyncType.Full, CancellationToken? cancellationToken = null)
        {
            return await InitializeSynchronizationAsync(syncId, type, cancellationToken);
        }

        /// <summary>
        /// The changes sequence is handed on as is and is not enumerated here, so it is read
        /// wherever the forwarded member reads it.
        /// </summary>
        public async Task UploadChangesForSynchronization(ISyncId syncId, IEnumerable<SyncChangeBase> changes, CancellationToken? cancellationToken = null)
        {
            await UploadChangesForSynchronizationAsync(syncId, changes, cancellationToken);
        }

        /// <summary>
        /// Page numbers start at 1, matching the default used by the counter-action variant below.
        /// </summary>
        public async Task<SyncOperationSet> RequestActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null)
        {
            return await RequestActionsFromSynchronizationAsync(syncId, pageNumber, cancellationToken);
        }

        public async Task<SyncOperationSet> RequestCounterActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null)
        {
            return await RequestCounterActionsFromSynchronizationAsync(syncId, pageNumber, cancellationToken);
        }

        /// <summary>
        /// Unlike the sync members above, acknowledgements are sent here by building the call
        /// directly; the results sequence goes into the call unchanged, and no response value is
        /// read.
        /// </summary>
        public async Task AcknowledgeActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null)
        {
            await RunCallWithoutResultAsync(new AcknowledgeActionsToSynchronization(syncId, results), cancellationToken);
        }

        /// <summary>
        /// Mirrors the action acknowledgement above, but for counter actions. Each acknowledgement
        /// variant pairs with its request variant above.
        /// </summary>
        public async Task AcknowledgeCounterActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null)
        {
            await RunCallWithoutResultAsync(new AcknowledgeCounterActionsToSynchronization(syncId, results), cancellationToken);
        }

        /// <summary>
        /// The forwarded member takes the cancellation token before the cached ETag, the opposite
        /// of this public signature, so the two are swapped when passed on.
        /// </summary>
        public async Task<CraftyAppsJson> GetCraftyApps(IEnumerable<string> whitelistedApps, IEnumerable<TargetClient> targetClients, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetAppsJsonAsync(whitelistedApps, targetClients, cancellationToken, cachedEtag);
        }

        /// <summary>
        /// Same swap of token and ETag order as for the app list; no arguments other than these two
        /// are involved.
        /// </summary>
        public async Task<CraftyAppsVersion> GetCraftyAppsVersion(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetCraftyAppsVersionAsync(cancellationToken, cachedEtag);
        }

        public async Task<StreamWithETag> GetApiContentPackage(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // As for widget content packages, the endpoint is only called when the server offers it.
            if (!ServerFeatureSet.CraftyContentPackageEndpoints.IsAvailable)
            {
                // The check runs before the call object is created, so an unsupported server is
                // never contacted.
                throw new NotSupportedOnBackendException();
            }
            // The content package comes back as a StreamWithETag, and the caller's cached ETag is
            // passed to the runner along with the call.
            return await RunCallWithResultAsync(new GetCraftyApiContentPackageRestCall(), cancellationToken, cachedEtag);
        }

        /// <summary>
        /// Forwards the app and widget ids; token and ETag are reordered for the forwarded member's
        /// signature.
        /// </summary>
        public async Task<StreamWithETag> GetWidgetContentPackage(string appId, string widgetId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetCraftyWidgetContentPackageAsync(appId, widgetId, cancellationToken, cachedEtag);
        }

        /// <summary>
        /// CheckSubscriptionAsync builds a CheckSubscriptionRestCall for the given type and returns
        /// its result unchanged.
        /// </summary>
        public async Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType, CancellationToken? cancellationToken = null)
        {
            return await CheckSubscriptionAsync(subscriptionType, cancellationToken);
        }

        /// <summary>
        /// CreateEmailAsync takes the timeout before the token, so the two are swapped here; a null
        /// timeout stays null, and the permission that is optional there must be given here.
        /// </summary>
        public async Task<GUID> ArchiveMail(Stream emlContent, ForeignEditPermission foreignEditPermission, CancellationToken? cancellationToken = null, TimeSpan? timeout = null)
        {
            return await CreateEmailAsync(emlContent, foreignEditPermission, timeout, cancellationToken);
        }

        /// <summary>
        /// Registration forwards all four device and token strings; unregistering below needs only
        /// the framework and the token.
        /// </summary>
        public async Task RegisterPushNotifications(string framework, string deviceName, string deviceId, string token, CancellationToken? cancellationToken = null)
        {
            await RegisterPushNotificationsAsync(framework, deviceName, deviceId, token, cancellationToken);
        }

        /// <summary>
        /// Builds the unregister call directly; no result is read from the response.
        /// </summary>
        public async Task UnregisterPushNotifications(string framework, string token, CancellationToken? cancellationToken = null)
        {
            await RunCallWithoutResultAsync(new UnregisterPushNotificationsRestCall(framework, token), cancellationToken);
        }

        /// <summary>
        /// This member takes no cancellation token or ETag, so the call runs with the runner's
        /// defaults for both.
        /// </summary>
        public async Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName)
        {
            return await RunCallWithResultAsync(new GetReportTemplatesRestCall(objectTypeName));
        }

        /// <summary>
        /// Nothing is returned. The output file is handed on with the other arguments, and by
        /// default metadata and content are requested while document GUIDs are not.
        /// </summary>
        public async Task GenerateReport(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile, bool requestDocumentGuids = false, bool requestMetadata = true, bool requestContent = true, IReadOnlyCollection<FieldName> requestedFields = null, CancellationToken? cancellationToken = null)
        {
            await GenerateReportAsync(dataObjectGuid, templateGuid, outputFile, requestDocumentGuids, requestMetadata, requestContent, requestedFields, cancellationToken);
        }

        public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null)
        {
            return await GetSurveyTemplatesAsync(objectTypeName, guid, cancellationToken);
        }

        /// <summary>
        /// CreateSurveyAsync runs a CreateSurveyRestCall for the record and template GUIDs and
        /// reads no result.
        /// </summary>
        public async Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null)
        {
            await CreateSurveyAsync(dataObjectGuid, surveyTemplateGuid, cancellationToken);
        }

        /// <summary>
        /// The address record's ETag is passed on with the image stream provider and MIME type.
        /// </summary>
        public async Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null)
        {
            await UploadAddressImageAsync(guid, streamProvider, mimeType, eTagOfAddressRecord, cancellationToken);
        }

        /// <summary>
        /// DeleteAddressImageAsync runs a DeleteAddressImageRestCall for this GUID without reading
        /// a result.
        /// </summary>
        public async Task DeleteAddressImage(GUID guid, CancellationToken? cancellationToken = null)
        {
            await DeleteAddressImageAsync(guid, cancellationToken);
        }

        /// <summary>
        /// Builds the call directly; the formatted content of one field comes back as a
        /// BinaryResponse.
        /// </summary>
        public async Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetFormattedFieldContentRestCall(objectTypeName, guid, fieldName), cancellationToken);
        }

        /// <summary>
        /// The four aggregation overloads differ in two ways: groups come from a field or from a
        /// list of filters, and records are either unlinked or linked to one target. Unlinked forms
        /// pass null for the link type, GUID and descriptions. Every form goes through
        /// CreateAggregationCall so the server-dependent flags are set in one place.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(CreateAggregationCall(new GetAggregatedDataObjectsRestCall(SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query, null, null, null), excludePrivateForeignRecords), cancellationToken);
        }

        /// <summary>
        /// Each filter in groupFilters defines one group instead of grouping by a field's values;
        /// everything else matches the overload above.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(CreateAggregationCall(new GetAggregatedDataObjectsRestCall(SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupFilters, query, null, null, null), excludePrivateForeignRecords), cancellationToken);
        }

        /// <summary>
        /// Linked form: only records linked to the record given by linkedToType and linkedToGguid
        /// are aggregated, optionally narrowed by the link descriptions.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, ObjectTypeName linkedToType, GUID linkedToGguid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(CreateAggregationCall(new GetAggregatedDataObjectsRestCall(SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query, linkedToType, linkedToGguid, linkQueryDescriptions), excludePrivateForeignRecords), cancellationToken);
        }

        /// <summary>
        /// Linked form with filter-defined groups; it combines the two variations above.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, ObjectTypeName linkedToType, GUID linkedToGguid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(CreateAggregationCall(new GetAggregatedDataObjectsRestCall(SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupFilters, query, linkedToType, linkedToGguid, linkQueryDescriptions), excludePrivateForeignRecords), cancellationToken);
        }

        /// <summary>
        /// No cancellation token or ETag can be given; the image comes back as a plain Stream.
        /// </summary>
        public async Task<Stream> GetLoginImage(string name)
        {
            return await RunCallWithResultAsync(new GetLoginScreenImageRestCall(name));
        }

        public async Task AddAddressToDistributionList(GUID distributionListGuid, IEnumerable<GUID> addressGuids)
        {
            // Both GUID kinds are cast to string for the call. Select is deferred, so addressGuids
            // is enumerated when the call reads the projection, not at this point.
            await RunCallWithoutResultAsync(new AddAddressToDistributionListRestCall((string)distributionListGuid, addressGuids.Select(addressGuid => (string)addressGuid)));
        }

        public async Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids)
        {
            // The cast to IEnumerable<GUID> makes this bind to the overload above. Without it, the
            // GUID array would match this params overload exactly and the method would call itself
            // without end.
            await AddAddressToDistributionList(distributionListGuid, (IEnumerable<GUID>)addressGuids);
        }

        public async Task<string> FormatPhoneNumber(string phoneNumber, string countryCode, CancellationToken? cancellationToken = null)
        {
            // Forwards the raw number and country code; the formatted string is the forwarded
            // member's result.
            return await FormatPhoneNumberAsync(phoneNumber, countryCode, cancellationToken);
        }

        public async Task<JournalEntries> GetDataObjectJournal(ObjectTypeName objectTypeName, GUID guid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // Defaults to the first page of 100 entries, and the page arguments are passed on
            // unchanged.
            return await LoadDataObjectJournalAsync(objectTypeName, guid, page, entriesPerPage, cancellationToken);
        }

        public async Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Builds the icon call directly from the icon id, with the cached ETag passed to the
            // runner.
            return await RunCallWithResultAsync(new GetSmartTagIconRestCall(iconId), cancellationToken, cachedEtag);
        }

        public async Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Forwards the icon reference, swapping token and ETag for the forwarded signature.
            return await GetCraftyIconAsync(iconReference, cancellationToken, cachedEtag);
        }

        public async Task<StreamWithETag> GetObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Object-type and file-type icons use the same call class through two static
            // factories. Here the icon is chosen by kind, object type, subtype and pixel size.
            return await RunCallWithResultAsync(Rest.Calls.Crafty.GetCraftyIconRestCall.CreateForObjectTypeIcon(iconType, objectTypeName, subType, width, height), cancellationToken, cachedEtag);
        }

        public async Task<StreamWithETag> GetFileTypeIcon(string fileType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // File-type variant: only the file type and pixel size select the icon.
            return await RunCallWithResultAsync(Rest.Calls.Crafty.GetCraftyIconRestCall.CreateForFileTypeIcon(fileType, width, height), cancellationToken, cachedEtag);
        }

        public async Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences, CancellationToken? cancellationToken = null)
        {
            // Gets several icons in one package; unlike the single-icon getters, no ETag is
            // passed.
            return await GetCraftyIconsAsync(iconReferences, cancellationToken);
        }

        public async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Reads the app's setting values for one scope, with token and ETag reordered.
            return await GetCraftyAppSettingValuesAsync(appId, scope, cancellationToken, cachedEtag);
        }

        public async Task ExtendCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove = null, CancellationToken? cancellationToken = null)
        {
            // Setting values are extended, not replaced. Keys listed in propertiesToRemove, if
            // any, are passed along for removal, and null means none.
            await ExtendCraftyAppSettingValuesAsync(appId, scope, values, propertiesToRemove, cancellationToken);
        }

        public async Task<IDataObjectList> Query(string query, int page = 1, int entriesPerPage = 100, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            // The query is a plain string; page, size and the exclusion flag are passed on
            // unchanged.
            return await QueryAsync(query, page, entriesPerPage, excludePrivateForeignRecords, cancellationToken);
        }

        public async Task<DataObjectTag> ConvertDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, CancellationToken? cancellationToken = null)
        {
            // ConvertDataObjectAsync throws NotSupportedOnBackendException for lead-to-opportunity
            // conversion when the server lacks that endpoint; other type pairs go straight to the
            // server.
            return await ConvertDataObjectAsync(sourceObjectTypeName, sourceGuid, targetObjectTypeName, cancellationToken);
        }

        public async Task<IDataObject> DuplicateDataObject(ObjectTypeName objectTypeName, GUID guid, bool copyLinks, bool copyPermissions, CancellationToken? cancellationToken = null)
        {
            // Returns a record object rather than a tag; links and permissions are copied only as
            // the two flags request.
            return await DuplicateDataObjectAsync(objectTypeName, guid, copyLinks, copyPermissions, cancellationToken);
        }

        public async Task<DataObjectTag> CommitDuplicatedDataObject(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            // Sends the given record through a CommitDuplicatedDataObjectRestCall and returns the
            // resulting tag. It takes any IDataObject, such as one returned by
            // DuplicateDataObject.
            return await CommitDuplicatedDataObjectAsync(dataObject, cancellationToken);
        }

        public async Task<FailedGuidList> ActivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null)
        {
            // Builds the activation call directly, with no server feature check, and returns the
            // list of contacts that failed.
            return await RunCallWithResultAsync(new ActivateContactPersonsRestCall(companyGuid), cancellationToken);
        }

        public async Task<FailedGuidList> DeactivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null)
        {
            // DeactivateContactPersonsAsync first checks the ActivateDeactivateContactPersons
            // feature and throws without contacting the server when it is missing.
            return await DeactivateContactPersonsAsync(companyGuid, cancellationToken);
        }

        public async Task<GUID> CreateRecurrentEvent(ObjectTypeName objectTypeName, IDataObject referenceEvent, IReadOnlyCollection<string> tags, IReadOnlyCollection<LinkObject> links, CancellationToken? cancellationToken = null)
        {
            // Tags and links must be given here but are optional in CreateRecurrencePatternAsync,
            // which throws when the recurrence endpoints are missing.
            return await CreateRecurrencePatternAsync(objectTypeName, referenceEvent, tags, links, cancellationToken);
        }

        public async Task<GUID> UpdateRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid, IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign, IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign, RecurrentEventUpdateType updateType, CancellationToken? cancellationToken = null)
        {
            // Tags and links to add and to remove are passed as separate collections, and
            // updateType is passed on with them.
            return await UpdateRecurrentEventAsync(objectTypeName, periodGuid, referenceEvent, tagsToAssign, tagsToUnassign, linksToAssign, linksToUnassign, updateType, cancellationToken);
        }

        public async Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid, CancellationToken? cancellationToken = null)
        {
            // The pattern is addressed by the period GUID, not by a single event's GUID.
            await DeleteRecurrentEventAsync(objectTypeName, periodGuid, cancellationToken);
        }

        public async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type = null, string source = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Type and source are optional narrowing arguments, and null leaves them unset; token
            // and ETag are reordered.
            return await LoadSmartTagsAsync(objectTypeName, gguid, type, source, cancellationToken, cachedEtag);
        }

        /// <summary>
        /// Loads the records of the dependent type that belong to the given parent.
        /// </summary>
        public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = null)
        {
            return await LoadDependentDataObjectsAsync(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
        }

        public async Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid, CancellationToken? cancellationToken = null)
        {
            // Forwards the positions together with the changed field and its new value; the result
            // is the list the forwarded member returns.
            return await RecalculateAsync(opportunityPositions, newValue, changedField, addressGuid, cancellationToken);
        }

        public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects, CancellationToken? cancellationToken = null)
        {
            // The parent's ETag travels with the dependent list, so the save is tied to a known
            // version of the parent.
            await SaveDependentDataObjectsAsync(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects, cancellationToken);
        }

        public async Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Forwards with token and ETag reordered for the forwarded signature.
            return await GetCurrentUserAsync(cancellationToken, cachedEtag);
        }

        public async Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetUsersAsync(cancellationToken, cachedEtag);
        }

        public async Task<PermissionOwnerList<UserObject>> GetUsers(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // This overload asks only for users with foreign edit permissions on the given object
            // types.
            return await GetUsersWithForeignEditPermissionsAsync(foreignEditPermissionsForObjectType, cancellationToken, cachedEtag);
        }

        public async Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Groups are read through a call built here, unlike users, which are read through
            // forwarded members.
            return await RunCallWithResultAsync(new GetGroupsRestCall(), cancellationToken, cachedEtag);
        }

        public async Task<PermissionOwnerList<GroupObject>> GetGroups(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // ToList takes a copy of the sequence as it is now. A null argument stays null through
            // the null-conditional operator instead of throwing.
            return await RunCallWithResultAsync(new GetGroupsWithForeignEditPermissionsRestCall { GrantedForeignEditPermissionTypes = foreignEditPermissionsForObjectType?.ToList() }, cancellationToken, cachedEtag);
        }

        public async Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetResourcesRestCall(), cancellationToken, cachedEtag);
        }

        public async Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetAddressFieldRelationsRestCall(), cancellationToken, cachedEtag);
        }

        /// <summary>
        /// Smart tags of the user type are preferred when the server offers them; attached user tags
        /// are the fallback, and without either feature the call fails.
        /// </summary>
        public async Task<UserTagList> GetAllUserTags(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // When both features exist, smart tags win, so the attached-tag endpoint is never
            // called on such servers.
            if (ServerFeatureSet.SmartTags.IsAvailable)
            {
                // Searches smart tags of the user type only, passing the cached ETag along.
                var smartTagList = await RunCallWithResultAsync(new SearchSmartTagsRestCall { Type = SmartTagType.User }, cancellationToken, cachedEtag);
                // A null answer (the cached ETag still matches) becomes an empty tag list.
                var smartTagValues = smartTagList?.Select(smartTag => smartTag.Value);
                // The ETag of the smart tag answer is copied to the new list so the caller can
                // pass it back as its cached ETag next time.
                return new UserTagList(smartTagValues ?? Enumerable.Empty<string>())
                {
                    ETag = smartTagList?.ETag
                };
            }

            // Reached only when smart tags are missing, so this throws only when neither feature
            // exists.
            if (!ServerFeatureSet.DataObjectAttachedTags.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }
            // Fallback path: the attached user tags are returned as the server's list, without
            // conversion.
            return await RunCallWithResultAsync(new GetAllDataObjectAttachedUserTagsRestCall(), cancellationToken, cachedEtag);
        }

        public async Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The language list, like the settings getters below, is read with the caller's cached
            // ETag.
            return await RunCallWithResultAsync(new GetServerSupportedLanguagesRestCall(), cancellationToken, cachedEtag);
        }

        public async Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetGeneralSettingsRestCall(), cancellationToken, cachedEtag);
        }

        public async Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // When includePlusInfo is true, extra dossier information is asked for; the default
            // leaves it out.
            return await LoadDossierSettingsAsync(includePlusInfo, cancellationToken, cachedEtag);
        }

        public async Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await RunCallWithResultAsync(new GetSmartSearchSettingsRestCall(), cancellationToken, cachedEtag);
        }

        public async Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await LoadCurrencySettingsAsync(cancellationToken, cachedEtag);
        }

        public async Task<CountrySettingsObject> GetCountrySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetCountrySettingsAsync(cancellationToken, cachedEtag);
        }

        public async Task<ServerProperties> LoadServerProperties(IEnumerable<String> propertyGroups, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Only the named property groups are requested.
            return await GetServerPropertiesAsync(propertyGroups, cancellationToken, cachedEtag);
        }

        /// <summary>
        /// Forwards the bundle reference with token and ETag reordered.
        /// </summary>
        public async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetCraftyScriptBundleAsync(scriptBundleRef, cancellationToken, cachedEtag);
        }

        public async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetCraftyAppSettingSchemasAsync(cancellationToken, cachedEtag);
        }

        public async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The effective values of one app are read through a call built here rather than a
            // forwarded member.
            return await RunCallWithResultAsync(new GetEffectiveCraftyAppSettingValuesRestCall(appId), cancellationToken, cachedEtag);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
            Query query = null,
            string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = null)
        {
            // RunPagedCallAsync receives a factory that builds a fresh call for whatever page and
            // size it asks for. The caller's size and page are passed last. Each optional flag is
            // ANDed with its server feature, so a requested flag is silently dropped on servers
            // that lack it. For example, excludePrivateForeignRecords true without
            // ExcludePrivateForeignRecordsInQuery sends false.
            return await RunPagedCallAsync((currentPage, currentEntriesPerPage) =>
                new GetDataObjectListQueryRestCall(SqlQueryBuilderFactory, targetObjectTypeName, searchTerm, smartTags, query, fields, currentPage, currentEntriesPerPage)
                {
                    LinkSourceDataObjectGuid = sourceGuid,
                    LinkSourceObjectTypeName = sourceObjectTypeName,
                    LinkQueryDescriptions = linkQueryDescriptions,
                    NeedsLinkAttributes = needsLinkAttributes,
                    ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable,
                    IncludeUncommittedRecords = includeUncommittedRecords && ServerFeatureSet.CanQueryUncommittedDataObjects.IsAvailable
                }, entriesPerPage, page, cancellationToken);
        }

        /// <summary>
        /// Not async: it only prepares the query and returns the task of the single-source overload
        /// directly.
        /// </summary>
        public Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<GUID> sourceGuids,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
            Query query = null,
            string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = null)
        {
            // The sources are picked by a GGUID IN filter on the source side instead of one GUID,
            // AND-combined with the caller's filter on a copy of the query.
            IQueryFilter sourceFilter = new GuidsComparisonFilter((FieldName)"SOURCE.GGUID", ComparisonOperator.In, sourceGuids);
            // With no caller query, the source filter alone becomes the query.
            if (query == null)
            {
                query = new Query { Filter = sourceFilter };
            }
            else
            {
                // The clone keeps the caller's Query object unchanged, since its Filter is
                // replaced next.
                query = query.Clone();
                // An existing filter F becomes And(F, source filter), so both must hold; with no
                // filter, the source filter is used alone.
                query.Filter = (query.Filter == null) ? sourceFilter : new LogicFilter(LogicFilterType.And, query.Filter, sourceFilter);
            }

            // A null source GUID leaves the source selection to the GGUID IN filter added to the
            // query.
            return GetLinkedDataObjects(sourceObjectTypeName, (GUID)null, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags,
                page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }

        public async Task<GUID> UploadFile(IStreamProvider streamProvider, string fileExtension, CancellationToken? cancellationToken = null)
        {
            // Forwards the stream provider and extension; the GUID returned identifies the upload.
            return await UploadFileAsync(streamProvider, fileExtension, cancellationToken);
        }

        /// <summary>
        /// Builds the paged call that lists records of one type within a time interval; ordering
        /// and team filtering travel inside the optional query.
        /// </summary>
        private RestCall<DataObjectList> CreateGetDataObjectsByIntervalRestCall(
            ObjectTypeName objectTypeName,
            DateTime intervalStartTime,
            DateTime intervalEndTime,
            string orderByField,
            int page,
            int entriesPerPage,
            IReadOnlyCollection<FieldName> fields,
            TeamFilter teamFilter)
        {
            // A query is built only if there is something to put in it. With an empty orderByField
            // and a null teamFilter it stays null. With only a team filter set, the query has a
            // null OrderBy.
            Query query = ((string.IsNullOrEmpty(orderByField)) && (teamFilter == null))
                             ? null
                             : new Query
                             {
                                 OrderBy = string.IsNullOrEmpty(orderByField) ? null : new[] { new QueryOrdering { Field = (FieldName)orderByField } },
                                 TeamFilter = teamFilter
                             };

            // The serializers and date handler of this backend are handed to the call. Paging,
            // fields and the optional query are set afterwards as properties.
            return new GetDataObjectsByIntervalRestCall(
                QueryFilterSerializer,
                TeamFilterSerializer,
                SmartTagFilterSerializer,
                BackendDateTimeHandler,
                objectTypeName,
                intervalStartTime,
                intervalEndTime)
            {
                Page = page,
                EntriesPerPage = entriesPerPage,
                Fields = fields,
                Query = query
            };
        }

        /// <summary>
        /// A page of at most the server's page size is read with one request.
        /// </summary>
        private async Task<DataObjectList> PagedDataObjectListRestCallFactoryForPagesSmallerEquals100(PagedDataObjectListRestCallFactory restCallFactory, int page, int entriesPerPage, CancellationToken? cancellationToken)
        {
            // Page and size go to the factory unchanged, so the server does the paging itself.
            return await RunCallWithResultAsync(restCallFactory(page, entriesPerPage), cancellationToken);
        }

        /// <summary>
        /// A larger page is gathered from server pages of 100 entries, starting at the server page
        /// that holds its first entry, until it is full or the server has no more entries.
        /// </summary>
        private async Task<DataObjectList> PagedDataObjectListRestCallFactoryForPagesGreaterThan100(PagedDataObjectListRestCallFactory restCallFactory, int page, int entriesPerPage, CancellationToken? cancellationToken)
        {
            // Server pages are always asked for with this fixed size, whatever entriesPerPage is.
            const int serverPageSize = 100;
            // The multiplication is done in long so that a large page number times page size
            // cannot overflow int.
            long firstEntry = (long)(page - 1) * entriesPerPage;
            // Example: page 2 with 150 entries per page gives first entry 150, which is server
            // page 2 with skip 50.
            int serverPage = (int)(firstEntry / serverPageSize) + 1;
            int skip = (int)(firstEntry % serverPageSize);

            var result = new DataObjectList();
            // The loop fills until entriesPerPage items are gathered. If entriesPerPage is zero or
            // negative, it never runs and an empty list comes back.
            while (result.Count < entriesPerPage)
            {
                var serverEntries = await RunCallWithResultAsync(restCallFactory(serverPage, serverPageSize), cancellationToken);
                // Take caps each addition at what is still missing. Continuing the example: server
                // page 2 yields entries 150 to 199 (50 items), then server page 3 supplies the
                // remaining 100.
                result.AddRange(serverEntries.Objects.Skip(skip).Take(entriesPerPage - result.Count));
                // A server page shorter than 100 marks the end of the data. The result may then
                // hold fewer entries than asked, and an exactly full last page costs one more,
                // shorter request.
                if (serverEntries.Objects.Count < serverPageSize)
                {
                    break;
                }
                // The skip applies only to the first server page read; every later page is taken
                // from its start.
                skip = 0;
                serverPage++;
            }

            return result;
        }

        /// <summary>
        /// Sets the aggregation flags that depend on what the server supports.
        /// </summary>
        private GetAggregatedDataObjectsRestCall CreateAggregationCall(GetAggregatedDataObjectsRestCall call, bool excludePrivateForeignRecords)
        {
            // Manual decimal casting is turned on exactly when the server lacks the
            // AggregationCastsValuesToDecimal feature.
            call.CastAggregationValueToDecimalManually = !ServerFeatureSet.AggregationCastsValuesToDecimal.IsAvailable;
            // As for linked lists, a requested exclusion is dropped on servers without the query
            // feature.
            call.ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable;
            return call;
        }

    }
}
