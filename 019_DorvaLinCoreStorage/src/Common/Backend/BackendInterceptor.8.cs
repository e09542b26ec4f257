using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.CapsLock;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Metadata.Entity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

using VelreRa.lib.Exception;

using System;
using System.Collections;
using System.Collections.Concurrent;

using OptionSetValueDict = System.Collections.Generic.IReadOnlyDictionary<LorleRix.DomainEntity.FieldName, System.Collections.Generic.IReadOnlyCollection<LorleRix.DomainEntity.Metadata.Entity.EntityTypeOptionSetValue>>;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        /// <summary>
        /// Forwards the settings-schema request to the online backend, passing cachedEtag so the
        /// server can compare it with its current version. Every method in this part follows the
        /// same order: CheckOnlineStatus first, then the online call.
        /// </summary>
        public async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Runs before any network work, so an offline device fails here instead of waiting on
            // a request that cannot succeed.
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
        }

        public async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            // appId and scope are handed on unchanged; this layer keeps no per-app copy, so each
            // call goes to the online backend.
            return await _onlineBackend.GetCraftyAppSettings(appId, scope, cachedEtag, cancellationToken);
        }

        public async Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyIcon(iconReference, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Takes the whole reference set in one call, so a batch of icons costs a single online
        /// check and a single request.
        /// </summary>
        public async Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyIconPackage(iconReferences, cancellationToken);
        }

        public async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            // Both the bundle reference and its hash are passed on, so the lookup is keyed on the
            // pair and not on the reference alone.
            return await _onlineBackend.GetCraftyScriptBundle(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
        }

        public async Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCurrencySettings(cachedEtag, cancellationToken);
        }

        //caching not possible here
        public async Task<IDataObject> GetDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed, bool includeMaxJournalId, bool includeIsFavorite, IReadOnlyCollection<FieldName> fields = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The interceptor keeps no local fallback for single records, so an offline check
            // failure is the only result while the device is offline.
            CheckOnlineStatus();
            return await _onlineBackend.GetDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, fields, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// page and entriesPerPage are passed through unchecked; any paging limits are left to the
        /// online backend.
        /// </summary>
        public async Task<JournalEntries> GetDataObjectJournal(ObjectTypeName objectTypeName, GUID guid, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetDataObjectJournal(objectTypeName, guid, page, entriesPerPage, cancellationToken);
        }

        public async Task<DataObjectList> GetDataObjectList(ObjectTypeName objectTypeName, Query query, string searchTerm, IReadOnlyCollection<SmartTag> smartTags, int page, int entriesPerPage, IReadOnlyCollection<FieldName> fields = null, bool excludePrivateForeignRecords = false, bool includeUncommittedRecords = false, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            // The list query, search term, smart tags and paging are forwarded as one request, and
            // the two flags keep their false defaults unless the caller sets them.
            return await _onlineBackend.GetDataObjectList(objectTypeName, query, searchTerm, smartTags, page, entriesPerPage, fields, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }

        public async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type, string source, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
        }

        //caching not possible here
        public async Task<DataObjectList> GetDataObjectsByInterval(ObjectTypeName objectTypeName, System.DateTime intervalStartTime, System.DateTime intervalEndTime, string orderByField = null, int limit = 0, IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = TeamFilter.None, CancellationToken? cancellationToken = null)
        {
            // A limit of 0 is passed on as given; this layer puts no cap of its own on the
            // interval result.
            CheckOnlineStatus();
            return await _onlineBackend.GetDataObjectsByInterval(objectTypeName, intervalStartTime, intervalEndTime, orderByField, limit, fields, teamFilter, cancellationToken);
        }

        //caching not possible here
        public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = null)
        {
            // Dependent records are looked up through the parent's type and guid, so the parent
            // must exist on the server for this call to return anything.
            CheckOnlineStatus();
            return await _onlineBackend.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
        }
    }
}
