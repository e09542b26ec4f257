namespace DorvaLin.Core.Storage.Common.Backend
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Conductors.Common;
    using Exceptions;
    using Favoriting;
    using Logging;
    using Metadata;
    using Preferences;
    using DorvaLin.Core.Storage.Common.Abstractions;
    using DorvaLin.Xrm.DomainEntity.Logging;
    using DorvaLin.Xrm.DomainEntity.SearchQualifications;
    using LorleRix.Backend;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Crafty;
    using LorleRix.DomainEntity.GroupInvitation;
    using LorleRix.DomainEntity.Query;
    using LorleRix.DomainEntity.Tagging;
    using VelreRa.Storage;
    using LorleRix.DomainEntity.Crafty.Settings;
    using LorleRix.DomainEntity.System;

    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        /// <summary>
        /// This is the shared pattern for every member of this part. The online check runs first
        /// and the request then goes to _onlineBackend, with all arguments and the optional token
        /// passed through unchanged. No local or SQLite fallback is tried.
        /// </summary>
        public async Task GenerateReport(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile, bool requestDocumentGuids, bool requestMetadata, bool requestContent, IReadOnlyCollection<FieldName> requestedFields, CancellationToken? cancellationToken = null)
        {
            // Because the method is async, an exception thrown by CheckOnlineStatus is stored in
            // the returned task rather than thrown at the call site. Callers observe it only when
            // they await the task, and the same holds for every method below.
            CheckOnlineStatus();
            // The online backend fills outputFile; this method does not open, create or delete it.
            // The request flags control what the report returns, and this method does not
            // interpret them.
            await _onlineBackend.GenerateReport(dataObjectGuid, templateGuid, outputFile, requestDocumentGuids, requestMetadata, requestContent, requestedFields, cancellationToken);
        }

        public async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.DownloadDocument(gguid, outputFile, cancellationToken);
        }

        public async Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
        }

        /// <summary>
        /// The cached ETag goes to the server unchanged. This method neither reads nor updates any
        /// local cache.
        /// </summary>
        public async Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAddressFieldRelations(cachedEtag, cancellationToken);
        }

        public async Task<AutoNumber> GenerateAutoNumber(ObjectTypeName sourceObjectTypeName, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GenerateAutoNumber(sourceObjectTypeName, fieldName, cancellationToken);
        }

        /// <summary>
        /// Whether links and permissions are copied is decided by the server. The duplicate is
        /// returned as the online backend produced it and is not stored locally here.
        /// </summary>
        public async Task<IDataObject> DuplicateDataObject(ObjectTypeName objectTypeName, GUID guid, bool copyLinks,
            bool copyPermissions, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.DuplicateDataObject(objectTypeName, guid, copyLinks, copyPermissions, cancellationToken);
        }

        public async Task<ConflictingItemsDictionary> ExecuteFreeBusySearch(DateTime startTime, DateTime endTime,
            IEnumerable<GUID> permissionOwnerGuids, IEnumerable<ObjectTypeName> objectTypeNamesToSearch, IEnumerable<DataObjectTag> excludedObjects,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.ExecuteFreeBusySearch(startTime, endTime, permissionOwnerGuids, objectTypeNamesToSearch, excludedObjects, cancellationToken);
        }

        /// <summary>
        /// The page and entriesPerPage values are forwarded without range checks, so their meaning
        /// is whatever the online backend applies.
        /// </summary>
        public async Task<DataObjectList> GetAddressesForDistributionListAsync(GUID distributionListGuid, string searchTerm, IReadOnlyCollection<SmartTag> smartTags, Query query,
            int page, int entriesPerPage, IReadOnlyCollection<FieldName> fields, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAddressesForDistributionListAsync(distributionListGuid, searchTerm, smartTags, query, page, entriesPerPage, fields, cancellationToken);
        }

        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation,
            FieldName groupByFieldName, Query query, bool excludePrivateForeignRecords, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// This overload matches the one above except that it groups by a collection of query
        /// filters instead of a single group-by field.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation,
            IReadOnlyCollection<IQueryFilter> groupFilters, Query query, bool excludePrivateForeignRecords, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupFilters, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// The owning record for the linked search is given by linkedToType together with
        /// linkedToGguid. Both are forwarded with the link descriptions and are not validated here.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName,
            GroupedValueAggregation aggregation, FieldName groupByFieldName, ObjectTypeName linkedToType, GUID linkedToGguid,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool excludePrivateForeignRecords, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAggregatedLinkedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupByFieldName,
                linkedToType, linkedToGguid, linkQueryDescriptions, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// The values and propertiesToRemove are sent together in one call, so the additions and
        /// removals reach the server in a single request.
        /// </summary>
        public async Task ExtendCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.ExtendCraftyAppSettings(appId, scope, values, propertiesToRemove, cancellationToken);
        }

        /// <summary>
        /// Phone numbers are formatted only by the server. Offline, this method gives no local
        /// formatting result.
        /// </summary>
        public async Task<string> FormatPhoneNumber(
            string phoneNumber,
            string countryCode,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.FormatPhoneNumber(phoneNumber, countryCode, cancellationToken);
        }
    }
}
