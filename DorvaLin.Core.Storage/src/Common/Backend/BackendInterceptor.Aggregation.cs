/*
 * Forwards object duplication, grouped aggregation and phone-number formatting to the backend held
 * in _onlineBackend. Every method here takes the same two steps. It first calls CheckOnlineStatus,
 * then awaits the matching method on _onlineBackend and returns that result. All arguments,
 * including the optional cancellation token, are passed through unchanged. None of these methods
 * does work locally, and the status check always runs before the online backend is reached.
 */
namespace DorvaLin.Core.Storage.Common.Backend
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Exceptions;
    using Metadata;
    using LorleRix.Backend;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Crafty;
    using LorleRix.DomainEntity.Query;
    using LorleRix.DomainEntity.Tagging;
    using VelreRa.Storage;
    using LorleRix.DomainEntity.Crafty.Settings;

    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {

        /// <summary>
        /// copyLinks and copyPermissions are handed over as given; what gets copied is decided by
        /// the online backend.
        /// </summary>
        public async Task<IDataObject> DuplicateDataObject(ObjectTypeName objectTypeName, GUID guid, bool copyLinks,
            bool copyPermissions, CancellationToken? cancellationToken = null)
        {
            // Runs before the forward call, so nothing reaches _onlineBackend until the check has
            // run.
            CheckOnlineStatus();
            return await _onlineBackend.DuplicateDataObject(objectTypeName, guid, copyLinks, copyPermissions, cancellationToken);
        }

        /// <summary>
        /// Groups by the single field groupByFieldName; the overload below defines its groups with
        /// a collection of filters instead.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation,
            FieldName groupByFieldName, Query query, bool excludePrivateForeignRecords, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// Forwards like the field-grouped overload, except that groupFilters replaces
        /// groupByFieldName.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation,
            IReadOnlyCollection<IQueryFilter> groupFilters, Query query, bool excludePrivateForeignRecords, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupFilters, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// Restricts the aggregation to objects linked to the one named by linkedToType and
        /// linkedToGguid, with linkQueryDescriptions passed along unchanged.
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
        /// A missing cancellation token reaches the online backend as null.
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
