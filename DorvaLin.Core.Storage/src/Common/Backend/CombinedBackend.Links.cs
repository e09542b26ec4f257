/*
 * Answers link, recently-used, holiday and language queries by sitting between callers and the
 * base backend chain, with a local backend as the fallback. When offline mode is off, each data
 * query goes straight to the base implementation and any error reaches the caller. When it is on,
 * the base call is tried first, and only a NoConnectionException sends the same arguments to
 * _localBackend. Holiday and language lookups are handed to GetMetadataAsync as deferred base
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Metadata.Loading;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;
namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        /// <summary>
        /// Every argument, including paging (page 0, entriesPerPage 0), search term and
        /// cancellation token, is passed unchanged to whichever backend ends up answering.
        /// </summary>
        public override async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, int page = 0, int entriesPerPage = 0, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            // With offline mode off there is no catch, so a NoConnectionException from base
            // propagates to the caller.
            if (!OfflineModeEnabled)
            {
                return await base.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
            }
            // Only NoConnectionException is swallowed here; other backend exceptions and
            // cancellation still propagate.
            try
            {
                return await base.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
            }
            catch (NoConnectionException) { }
            // Reached only when offline mode is on and the base call threw NoConnectionException.
            return await _localBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName, linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }
        /// <summary>
        /// Follows the same remote-first, local-on-no-connection pattern as GetLinkedDataObjects,
        /// for one source object and one link description.
        /// </summary>
        public override async Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
            {
                return await base.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, cancellationToken);
            }
            try
            {
                return await base.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, cancellationToken);
            }
            catch (NoConnectionException) { }
            return await _localBackend.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, cancellationToken);
        }
        /// <summary>
        /// The base call is wrapped in a lambda rather than started here, so it runs only if and
        /// when GetMetadataAsync invokes it; cachedEtag is forwarded to the base call.
        /// </summary>
        public override async Task<PublicHolidayCollection> GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetMetadataAsync(() => base.GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken));
        }
        /// <summary>
        /// A null limit is forwarded as-is to both the base and the local backend, so each applies
        /// its own handling of it.
        /// </summary>
        public override async Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, IReadOnlyCollection<FieldName> fields = null, Query query = null, int? limit = null, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
            {
                return await base.GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
            }
            try
            {
                return await base.GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
            }
            catch (NoConnectionException) { }
            return await _localBackend.GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
        }
        /// <summary>
        /// Deferred through GetMetadataAsync in the same way as GetPublicHolidays, with cachedEtag
        /// passed to the base call.
        /// </summary>
        public override async Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await GetMetadataAsync(() => base.GetServerSupportedLanguages(cachedEtag, cancellationToken));
        }
    }
}
