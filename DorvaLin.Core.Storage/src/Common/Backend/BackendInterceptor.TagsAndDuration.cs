/*
 * Forwards three read requests, for aggregated linked-object groups, the user tag list and a
 * calendar duration, unchanged to _onlineBackend and returns its result. Each method calls
 * CheckOnlineStatus before the request reaches _onlineBackend, and the methods need no call order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        #region Methods

        // IBackend

        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(
            ObjectTypeName objectTypeName,
            FieldName aggregationFieldName,
            GroupedValueAggregation aggregation,
            IReadOnlyCollection<IQueryFilter> groupFilters,
            ObjectTypeName linkedToType,
            GUID linkedToGguid,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            LorleRix.DomainEntity.Query.Query query,
            bool excludePrivateForeignRecords,
            CancellationToken? cancellationToken)
        {
            // Runs before the forwarding call, so its check happens before _onlineBackend is
            // touched. All ten arguments then pass through unchanged, including a null
            // cancellationToken.
            CheckOnlineStatus();
            return await _onlineBackend
                .GetAggregatedLinkedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupFilters,
                    linkedToType, linkedToGguid, linkQueryDescriptions, query, excludePrivateForeignRecords,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        // IMetadataBackend

        public virtual async Task<UserTagList> GetAllUserTags(string cachedEtag, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            // cachedEtag goes through as given, and any comparison against it happens in
            // _onlineBackend. ConfigureAwait(false) lets the continuation resume without the
            // captured synchronization context.
            return await _onlineBackend.GetAllUserTags(cachedEtag, cancellationToken).ConfigureAwait(false);
        }

        // ICommonBackend

        public virtual async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            // The dates are neither validated nor ordered here, so an endDate before startDate
            // reaches _onlineBackend as is.
            return await _onlineBackend.GetCalendarDuration(startDate, endDate, cancellationToken).ConfigureAwait(false);
        }
        #endregion
    }
}
