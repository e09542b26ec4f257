/*
 * Forwards requests for online-only features to _onlineBackend. Each method calls
 * CheckOnlineStatus first, then awaits the matching online call with its arguments unchanged and
 * returns the server's result. If the check throws, no request is sent. Every method is virtual,
 * so a subclass can wrap or replace any of these forwards; an override that skips the base call
 * loses the online check unless it calls CheckOnlineStatus itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Tagging;
using FieldName = LorleRix.DomainEntity.FieldName;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// Each method corresponds to requests to online-only features.
    /// </summary>
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {

        /// <summary>
        /// excludePrivateForeignRecords has no default, so every caller must choose it explicitly.
        /// </summary>
        public virtual async Task<IDataObjectList> Query(string query, int page, int entriesPerPage,
            bool excludePrivateForeignRecords, System.Threading.CancellationToken? cancellationToken = null)
        {
            // The query string, page and page size go through unchecked; the server decides paging
            // bounds and empty results.
            CheckOnlineStatus();
            return await _onlineBackend.Query(query, page, entriesPerPage, excludePrivateForeignRecords, cancellationToken);
        }

        public virtual async Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField,
            LorleRix.DomainEntity.GUID addressGuid,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // The recalculated positions come back from the server; this method computes nothing
            // locally from newValue or changedField.
            CheckOnlineStatus();
            return
                await
                    _onlineBackend.RecalculateOpportunityPositions(opportunityPositions, newValue, changedField, addressGuid, cancellationToken);
        }

        /// <summary>
        /// addedTags and removedTags go in one call, so additions and removals reach the server as
        /// a single request rather than separate ones.
        /// </summary>
        public virtual async Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid,
            IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.SaveDataObjectSmartUserTags(objectTypeName, gguid, addedTags, removedTags,
                cancellationToken);
        }

        /// <summary>
        /// default(CancellationToken?) is null, the same as the = null defaults elsewhere. The
        /// nullable page and entriesPerPage are forwarded as null rather than replaced with paging
        /// defaults here.
        /// </summary>
        public virtual async Task<SmartTagList> SearchSmartTags(SmartTagType? type, string value, string source, string category, string any,
            int? page, int? entriesPerPage, bool includeDeactivated, bool includeStatusFields, CancellationToken? cancellationToken = default (CancellationToken?))
        {
            CheckOnlineStatus();
            return await _onlineBackend.SearchSmartTags(type, value, source, category, any, page, entriesPerPage, includeDeactivated, includeStatusFields, cancellationToken);
        }
    }
}
