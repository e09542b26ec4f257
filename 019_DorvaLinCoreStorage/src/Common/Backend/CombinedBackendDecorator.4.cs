namespace DorvaLin.Core.Storage.Common.Backend
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;

    using VelreRa.Storage;

    using JetBrains.Annotations;

    using LorleRix.Backend;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Activities;
    using LorleRix.DomainEntity.Appointments;
    using LorleRix.DomainEntity.Crafty;
    using LorleRix.DomainEntity.Crafty.Inventory;
    using LorleRix.DomainEntity.Crafty.Settings;
    using LorleRix.DomainEntity.Metadata;
    using LorleRix.DomainEntity.Query;
    using LorleRix.DomainEntity.Tagging;
    using DorvaLin.Core.Base.DependencyInjection;
    using System.Threading;

    /// <summary>
    ///     Base calss for all backend decorators. All methods forward to the <see cref="CombinedBackend" /> result.
    /// </summary>
    public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
    {
#region Public Methods and Operators

        /// <summary>
        ///     Duplicates the data object.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="guid">The unique identifier.</param>
        /// <param name="copyLinks">if set to <c>true</c> [copy links].</param>
        /// <param name="copyPermissions">if set to <c>true</c> [copy permissions].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     A System.Threading.Tasks.Task`1 representing the asynchronous operation.
        ///     The value of the TResult parameter contains the new data object.
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<IDataObject> DuplicateDataObject(
            [NotNull] ObjectTypeName objectTypeName,
            [NotNull] GUID guid,
            bool copyLinks,
            bool copyPermissions,
            CancellationToken? cancellationToken)
        {
            // Awaiting the inner task means a fault or cancellation from the combined service
            // surfaces from this method's own task. The nullable cancellation token is forwarded
            // as given, so a null token means the same here as it does to the inner service. The
            // annotations on the parameters carry no runtime check.
            return
                await
                this.CombinedBackend.DuplicateDataObject(
                    objectTypeName,
                    guid,
                    copyLinks,
                    copyPermissions,
                    cancellationToken);
        }

        /// <summary>
        /// Replaces or removes the crafty settings of an app
        /// </summary>
        /// <param name="appId">The app identifier.</param>
        /// <param name="scope">The settings scope.</param>
        /// <param name="values">The setting values.</param>
        /// <param name="propertiesToRemove">The properties to remove.</param>
        public async Task ExtendCraftyAppSettings(
            string appId,
            CraftyAppSettingScope scope,
            CraftyAppSettingValues values,
            IReadOnlyCollection<string> propertiesToRemove,
            CancellationToken? cancellationToken)
        {
            // The values and the properties to remove are passed together in one call. Whatever
            // order the combined service applies them in is kept as it is, and an empty or null
            // removal list is not filtered out here.
            await this.CombinedBackend.ExtendCraftyAppSettings(appId, scope, values, propertiesToRemove, cancellationToken);
        }

        /// <summary>
        /// Formats the phone number based on the requested country code
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        /// <param name="countryCode">The country code.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The formatted phone number.</returns>
        public async Task<string> FormatPhoneNumber(string phoneNumber, string countryCode, CancellationToken? cancellationToken)
        {
            // The phone number and country code are not checked or normalised here. The string
            // returned is exactly the one the combined service produced, including null if it
            // returns null.
            return await this.CombinedBackend.FormatPhoneNumber(phoneNumber, countryCode, cancellationToken);
        }

        /// <summary>
        ///     Generates the report from the passed DataObject.
        /// </summary>
        /// <param name="dataObjectGuid">The data object GUID to create the report from.</param>
        /// <param name="templateGuid">The template GUID to use for the report.</param>
        /// <param name="outputFile">The output file to store the report in.</param>
        /// <param name="requestDocumentGuids">if set to <c>true</c> [request document GUIDs].</param>
        /// <param name="requestMetadata">if set to <c>true</c> [request metadata].</param>
        /// <param name="requestContent">if set to <c>true</c> [request content].</param>
        /// <param name="requestedFields">The requested fields.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task GenerateReport(
            [NotNull] string dataObjectGuid,
            [NotNull] string templateGuid,
            [NotNull] ICrossPlatformFile outputFile,
            bool requestDocumentGuids,
            bool requestMetadata,
            bool requestContent,
            IReadOnlyCollection<FieldName> requestedFields,
            CancellationToken? cancellationToken)
        {
            // The output file is passed as the same reference, so the report is written wherever
            // the combined service writes to that file. The task completes only when the inner
            // call does, so callers can read the file once this method's task has finished.
            await
                this.CombinedBackend.GenerateReport(
                    dataObjectGuid,
                    templateGuid,
                    outputFile,
                    requestDocumentGuids,
                    requestMetadata,
                    requestContent,
                    requestedFields,
                    cancellationToken);
        }


        /// <summary>
        ///     Returns a list of address that are assigned to a distribution list. Only works for address links.
        /// </summary>
        /// <param name="distributionListGuid">The distribution list GUID.</param>
        /// <param name="searchTerm">A normal search term wich serches on all fields of the backend that are flagged as IsSearchRelevant.</param>
        /// <param name="smartTags">A list of smart tags. <see cref="SmartTag" /> The different smart tags will be OR linked. The result is the super set of the result. all objects wich relate to smart tag "WORK" and "MOBILE".</param>
        /// <param name="query">The query to search in this backend. See: <see cref="Query" />.</param>
        /// <param name="page">The page to return. Can be used to break down the result into smaller chunks.</param>
        /// <param name="entriesPerPage">The maximum number of entries per page to return.</param>
        /// <param name="fields">The fields to return. If null, the defaul entries of a backend will be used.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>The value of the TResult parameter is the requested data objects.<see cref="DataObjectList" />.</para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<DataObjectList> GetAddressesForDistributionListAsync(
            [JetBrains.Annotations.NotNull] GUID distributionListGuid,
            [CanBeNull] string searchTerm,
            [CanBeNull] IReadOnlyCollection<SmartTag> smartTags,
            [CanBeNull] Query query,
            int page,
            int entriesPerPage,
            [CanBeNull] [ItemNotNull] IReadOnlyCollection<FieldName> fields,
            CancellationToken? cancellationToken)
        {
            // The search term, smart tags, query, paging values and field list are forwarded
            // unchanged. Per the field documentation, a null field list means the default fields,
            // and that choice is left to the combined service.
            return
                await
                this.CombinedBackend.GetAddressesForDistributionListAsync(
                    distributionListGuid,
                    searchTerm,
                    smartTags,
                    query,
                    page,
                    entriesPerPage,
                    fields,
                    cancellationToken);
        }

        /// <summary>
        ///     Aggregates the value of the given field on the query result. For example: Get all activities where
        ///     the date is between 2016/1/1 and 2016/1/31, group the result the activity set GUID field (/SetGUID) and aggregate the
        ///     dates to sum up for each group to have the hours per activit set from 2016/1/1 to 2016/1/31.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="aggregationFieldName">Name of the aggregation field.</param>
        /// <param name="aggregation">The aggregation.</param>
        /// <param name="groupByFieldName">Name of the group by field.</param>
        /// <param name="query">The query.</param>
        /// <param name="excludePrivateForeignRecords">if set to <c>true</c> [exclude private foreign records].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>
        ///         The value of the TResult parameter contains a <see cref="GroupedValueList" />, that has a list of value
        ///         (aggregated value) with the selected field names and a second list that has the group by field names.
        ///     </para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<GroupedValueList> GetAggregatedDataObjects(
            [JetBrains.Annotations.NotNull] ObjectTypeName objectTypeName,
            [NotNull] FieldName aggregationFieldName,
            GroupedValueAggregation aggregation,
            [CanBeNull] FieldName groupByFieldName,
            [CanBeNull] Query query,
            bool excludePrivateForeignRecords,
            CancellationToken? cancellationToken)
        {
            // This overload takes one group-by field, and its twin takes a collection of group
            // filters. Both have the same number of parameters and differ only in the fourth. A
            // caller passing a bare null literal there cannot be resolved between them and must
            // cast the null. Here the parameter is typed, so the matching overload on the combined
            // service is chosen at compile time.
            return
                await
                this.CombinedBackend.GetAggregatedDataObjects(
                    objectTypeName,
                    aggregationFieldName,
                    aggregation,
                    groupByFieldName,
                    query,
                    excludePrivateForeignRecords,
                    cancellationToken);
        }

        /// <summary>
        ///     Aggregates the value of the given field on the query result. For example: Get all activities where
        ///     the date is between 2016/1/1 and 2016/1/31, group the result the activity set GUID field (/SetGUID) and aggregate the
        ///     dates to sum up for each group to have the hours per activit set from 2016/1/1 to 2016/1/31.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="aggregationFieldName">Name of the aggregation field.</param>
        /// <param name="aggregation">The aggregation.</param>
        /// <param name="groupFilters">The group filters.</param>
        /// <param name="query">The query.</param>
        /// <param name="excludePrivateForeignRecords">if set to <c>true</c> [exclude private foreign records].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>
        ///         The value of the TResult parameter contains a <see cref="GroupedValueList" />, that has a list of value
        ///         (aggregated value) with the selected field names and a second list that has the group by field names.
        ///     </para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<GroupedValueList> GetAggregatedDataObjects(
            [JetBrains.Annotations.NotNull] ObjectTypeName objectTypeName,
            [NotNull] FieldName aggregationFieldName,
            GroupedValueAggregation aggregation,
            [CanBeNull] IReadOnlyCollection<IQueryFilter> groupFilters,
            [CanBeNull] Query query,
            bool excludePrivateForeignRecords,
            CancellationToken? cancellationToken)
        {
            // The group filter collection is passed as the same reference, not copied. Changes the
            // caller makes to the collection while the operation runs are therefore visible to the
            // combined service. A null collection reaches the service unchanged.
            return
                await
                this.CombinedBackend.GetAggregatedDataObjects(
                    objectTypeName,
                    aggregationFieldName,
                    aggregation,
                    groupFilters,
                    query,
                    excludePrivateForeignRecords,
                    cancellationToken);
        }

        /// <summary>
        ///     Gets the aggregated linked data objects. The linkdescription must point to the object type name of the query.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="aggregationFieldName">Name of the aggregation field.</param>
        /// <param name="aggregation">The aggregation.</param>
        /// <param name="groupByFieldName">Name of the group by field.</param>
        /// <param name="linkedToType">Type of the linked to.</param>
        /// <param name="linkedToGguid">The linked to GGUID.</param>
        /// <param name="linkQueryDescriptions">A collection of link query descriptions.</param>
        /// <param name="query">The query.</param>
        /// <param name="excludePrivateForeignRecords">if set to <c>true</c> [exclude private foreign records].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>
        ///         The value of the TResult parameter contains a <see cref="GroupedValueList" />, that has a list of value
        ///         (aggregated value) with the selected field names and a second list that has the group by field names.
        ///     </para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(
            [JetBrains.Annotations.NotNull] ObjectTypeName objectTypeName,
            [NotNull] FieldName aggregationFieldName,
            GroupedValueAggregation aggregation,
            [CanBeNull] FieldName groupByFieldName,
            [NotNull] ObjectTypeName linkedToType,
            [NotNull] GUID linkedToGguid,
            [NotNull] IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            [CanBeNull] Query query,
            bool excludePrivateForeignRecords,
            CancellationToken? cancellationToken)
        {
            // This overload takes a single group-by field and is resolved against its group-filter
            // twin in the same way as GetAggregatedDataObjects. The link descriptions, the linked
            // type and the linked GUID are passed without any check that they point to the queried
            // object type. That rule from the summary is left to the combined service to enforce.
            return
                await
                this.CombinedBackend.GetAggregatedLinkedDataObjects(
                    objectTypeName,
                    aggregationFieldName,
                    aggregation,
                    groupByFieldName,
                    linkedToType,
                    linkedToGguid,
                    linkQueryDescriptions,
                    query,
                    excludePrivateForeignRecords,
                    cancellationToken);
        }

        /// <summary>
        ///     Gets the aggregated linked data objects. The linkdescription must point to the object type name of the query.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="aggregationFieldName">Name of the aggregation field.</param>
        /// <param name="aggregation">The aggregation.</param>
        /// <param name="groupFilters">The group filters.</param>
        /// <param name="linkedToType">Type of the linked to.</param>
        /// <param name="linkedToGguid">The linked to GGUID.</param>
        /// <param name="linkQueryDescriptions">A collection of link query descriptions.</param>
        /// <param name="query">The query.</param>
        /// <param name="excludePrivateForeignRecords">if set to <c>true</c> [exclude private foreign records].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>
        ///         The value of the TResult parameter contains a <see cref="GroupedValueList" />, that has a list of value
        ///         (aggregated value) with the selected field names and a second list that has the group by field names.
        ///     </para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(
            [JetBrains.Annotations.NotNull] ObjectTypeName objectTypeName,
            [NotNull] FieldName aggregationFieldName,
            GroupedValueAggregation aggregation,
            [CanBeNull] IReadOnlyCollection<IQueryFilter> groupFilters,
            [NotNull] ObjectTypeName linkedToType,
            [NotNull] GUID linkedToGguid,
            [NotNull] IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            [CanBeNull] Query query,
            bool excludePrivateForeignRecords,
            CancellationToken? cancellationToken)
        {
            // This is the group-filter twin of the method above. As in the other overloads, the
            // NotNull and CanBeNull annotations are not enforced at runtime. A null link
            // description collection is forwarded as it is, so any failure it causes comes from
            // the combined service.
            return
                await
                this.CombinedBackend.GetAggregatedLinkedDataObjects(
                    objectTypeName,
                    aggregationFieldName,
                    aggregation,
                    groupFilters,
                    linkedToType,
                    linkedToGguid,
                    linkQueryDescriptions,
                    query,
                    excludePrivateForeignRecords,
                    cancellationToken);
        }

        /// <summary>
        ///     <para>Returns a list of distribution lists.</para>
        ///     <para>
        ///         The distribution list is normally a normal data object. It has customer defined schema (tables and columns).
        ///         There are special methods for distribution lists because there are objects in other backends that map to
        ///         distribution lists and vice versa. The distribution list backend type can map for example to the
        ///         <see cref="LorleRix.DomainEntity.ObjectTypes.MapiContactsFolder" /> to make it possible to assign users to a
        ///         distribution list and receive in online and offline mode the contacts of distribution lists a user is subscribed.
        ///     </para>
        /// </summary>
        /// <param name="searchTerm">A normal search term wich serches on all fields of the backend that are flagged as IsSearchRelevant.</param>
        /// <param name="smartTags">A list of smart tags. <see cref="SmartTag" /> The different smart tags will be OR linked. The result is the super set of the result. all objects wich relate to smart tag "WORK" and "MOBILE".</param>
        /// <param name="query">The query to search in this backend. See: <see cref="Query" />.</param>
        /// <param name="page">The page to return. Can be used to break down the result into smaller chunks.</param>
        /// <param name="entriesPerPage">The maximum number of entries per page to return.</param>
        /// <param name="fields">The fields to return. If null, the defaul entries of a backend will be used.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>The value of the TResult parameter is the requested data objects.<see cref="DataObjectList" />.</para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<DataObjectList> GetAllDistributionListsAsync(
            [CanBeNull] string searchTerm,
            [CanBeNull] IReadOnlyCollection<SmartTag> smartTags,
            [CanBeNull] Query query,
            int page,
            int entriesPerPage,
            [CanBeNull] [ItemNotNull] IReadOnlyCollection<FieldName> fields,
            CancellationToken? cancellationToken)
        {
            // This has the same pass-through contract as the distribution-list address lookup,
            // minus the list GUID. Paging and the field selection are decided by the combined
            // service, not by this decorator.
            return
                await
                this.CombinedBackend.GetAllDistributionListsAsync(
                    searchTerm,
                    smartTags,
                    query,
                    page,
                    entriesPerPage,
                    fields,
                    cancellationToken);
        }

        /// <summary>
        ///     Gets all user tags.
        /// </summary>
        /// <param name="cachedEtag">The cached ETag.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The user tags.</returns>
        public async Task<UserTagList> GetAllUserTags(string cachedEtag, CancellationToken? cancellationToken)
        {
            // The cast makes the call bind through IMetadataBackend, so an explicit interface
            // implementation of GetAllUserTags on the combined service is the one reached. If that
            // service does not implement IMetadataBackend, the cast throws InvalidCastException
            // before any request is made. The cached ETag is passed unchanged, so whatever the
            // service does with a matching tag is also what callers of this decorator get.
            return await ((IMetadataBackend)CombinedBackend).GetAllUserTags(cachedEtag, cancellationToken);
        }

        /// <summary>
        ///     Gets a list of products (<see cref="LorleRix.DomainEntity.ObjectTypeNames.Product" />).
        /// </summary>
        /// <param name="searchTerm">A normal search term wich serches on all fields of the backend that are flagged as IsSearchRelevant.</param>
        /// <param name="query">The query to search in this backend. See: <see cref="Query" />.</param>
        /// <param name="page">The page to return. Can be used to break down the result into smaller chunks.</param>
        /// <param name="entriesPerPage">The maximum number of entries per page to return.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        ///     <para>A System.Threading.Tasks.Task`1 representing the asynchronous operation.</para>
        ///     <para>The value of the TResult parameter contains the available products.</para>
        /// </returns>
        [JetBrains.Annotations.NotNull]
        public async Task<IDataObjectList> GetAvailableProducts(
            [CanBeNull] string searchTerm,
            [CanBeNull] Query query,
            int page,
            int entriesPerPage,
            CancellationToken? cancellationToken)
        {
            // The cast makes the call bind through ICommonBackend rather than through the member
            // lookup on the combined service's own type. If that service does not implement
            // ICommonBackend, InvalidCastException is thrown here. Paging values are not checked,
            // so a zero or negative page or page size reaches the service as given.
            return
                await
                ((ICommonBackend)this.CombinedBackend).GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        ///     Get the duration of a calendar from the given start date to the
        ///     given end date (i.e. the number of users on calendar leave multiplied by the
        ///     duration of their working week) in that period plus a list of events (i.e. public
        ///     holidays) and which users have leave during the period.
        /// </summary>
        /// <param name="startDate">The start date</param>
        /// <param name="endDate">The end date</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The calendar duration for the period.</returns>
        [JetBrains.Annotations.NotNull]
        public async Task<CalendarDuration> GetDurationForCalendarPeriod(DateTime startDate, DateTime endDate, [CanBeNull]CancellationToken? cancellationToken)
        {
            // The start and end dates are forwarded with their DateTimeKind unchanged. An end date
            // earlier than the start date is not rejected here.
            return
                await
                this.CombinedBackend.GetDurationForCalendarPeriod(startDate, endDate, cancellationToken);
        }
        #endregion
    }
}
