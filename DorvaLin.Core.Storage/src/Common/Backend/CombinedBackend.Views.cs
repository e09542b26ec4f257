/*
 * Serves view queries and server metadata by trying the inherited backend first and switching to a
 * local backend when that path is unavailable. Each view method skips the inherited call while
 * OfflineModeEnabled is set. Otherwise it falls back to _localBackend only when a
 * NoConnectionException is thrown, and any other exception reaches the caller. The metadata
 * methods hand a deferred call to the inherited implementation to GetMetadataAsync, which decides
 * how that call is run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        /// <summary>
        /// Paging defaults to page 1 and entriesPerPage -1. These values, along with the filters
        /// and ordering, go unchanged to whichever backend answers, so the local result follows the
        /// same query shape.
        /// </summary>
        public override async Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid,
            string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null,
            IReadOnlyCollection<FieldName> fields = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1,
            int entriesPerPage = -1, bool includeDeactivatedContacts = false, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
                try
                {
                    return await base.GetViewContent(objectTypeName, gguid, searchTerm, smartTags, fields, orderBy, page, entriesPerPage, includeDeactivatedContacts, cancellationToken);
                }
                catch (NoConnectionException)
                {
                    //Intentionally left blank.
                }

            // This line is reached both in offline mode and after a lost connection, so a caller
            // cannot tell from the result which backend produced it.
            return
                await
                    _localBackend.GetViewContent(objectTypeName, gguid, searchTerm, smartTags, fields, orderBy, page,
                        entriesPerPage, includeDeactivatedContacts, cancellationToken);
        }

        public override async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName, int? entriesPerPage = null)
        {
            if (!OfflineModeEnabled)
                try
                {
                    return await base.GetViewList(objectTypeName, entriesPerPage);
                }
                catch (NoConnectionException)
                {
                    //Intentionally left blank.
                }

            return await _localBackend.GetViewList(objectTypeName, entriesPerPage);
        }

        public override async Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null)
        {
            if (!OfflineModeEnabled)
                try
                {
                    return await base.GetViewObject(objectTypeName, gguid);
                }
                catch (NoConnectionException)
                {
                }

            return await _localBackend.GetViewObject(objectTypeName, gguid, cancellationToken);
        }
        

        public override async Task<LorleRix.DomainEntity.Property.ServerProperties> LoadServerProperties(
            IEnumerable<string> propertyGroups, string cachedEtag, CancellationToken? cancellationToken)
        {
            // The lambda delays the inherited call so that GetMetadataAsync controls whether and
            // when it runs. The etag and token are carried inside the closure.
            return await GetMetadataAsync(
                () => base.LoadServerProperties(propertyGroups, cachedEtag, cancellationToken));
        }

        public override async Task<ServerVersionInformation> GetServerVersionInformation(
            string cachedEtag, CancellationToken? cancellationToken)
        {
            return
                await
                    GetMetadataAsync(
                        () => base.GetServerVersionInformation(cachedEtag, cancellationToken));
        }


        public override async Task<SmartSearchSettingsObject> GetSmartSearchSettings(
            string cachedEtag, CancellationToken? cancellationToken)
        {
            return
                await
                    GetMetadataAsync(
                        () => base.GetSmartSearchSettings(cachedEtag, cancellationToken));
        }

    }
}
