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
        /// Offline-capable requests go to the local store; this method and the rest of this part
        /// exist only on the online server, so each checks connectivity before it forwards
        /// anything.
        /// </summary>
        public virtual async Task<GuessedGenderAndSalutation> GuessGenderAndSalutation(string name, string christianName, string preferredLanguage, string gender, string namePrefix)
        {
            // Runs before the call so an offline device fails at once, not after a network
            // timeout. The same check-then-forward order holds in every method here; a new
            // online-only method needs the check too.
            CheckOnlineStatus();
            // The call is awaited rather than its task returned directly, so failures from the
            // online backend surface through this method's own task.
            return await _onlineBackend.GuessGenderAndSalutation(name, christianName, preferredLanguage, gender, namePrefix);
        }

        public virtual async Task<GuessedSalutation> GuessSalutation(IDataObject dataObject,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GuessSalutation(dataObject, cancellationToken);
        }

        public virtual async Task<AddressImportResult> ImportContacts(ICrossPlatformFile mappingsFile,
            ICrossPlatformFile contactsCsvFile, string keyword, bool createPrivateRecords, bool createPublicRecords,
            IReadOnlyCollection<int> usersWithFullAccess,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // Both files are handed to the server unread. Nothing here checks the CSV or the
            // mappings, so import results and errors come from the online backend.
            CheckOnlineStatus();
            return await _onlineBackend.ImportContacts(mappingsFile, contactsCsvFile, keyword,
                createPrivateRecords, createPublicRecords, usersWithFullAccess, cancellationToken);
        }

        public virtual async Task<MapViewSession> InitializeMapViewSession(MapViewSessionParameters mapViewSessionParameters)
        {
            CheckOnlineStatus();
            return await _onlineBackend.InitializeMapViewSession(mapViewSessionParameters);
        }

        /// <summary>
        /// The cached ETag goes to the server unchanged; whether properties are reloaded or reused
        /// is decided there.
        /// </summary>
        public virtual async Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, string cachedEtag,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // Settings are never served from local storage here; when the device is offline no
            // cached copy is returned as a fallback.
            CheckOnlineStatus();
            return await _onlineBackend.LoadServerProperties(propertyGroups, cachedEtag, cancellationToken);
        }

        public virtual async Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // Marking a record as recently used is not queued for later sync; if the device is
            // offline, the mark is lost.
            CheckOnlineStatus();
            await _onlineBackend.MarkDataObjectAsRecentlyUsed(objectTypeName, gguid, cancellationToken);
        }

        public virtual async Task<LorleRix.DomainEntity.Maps.GeoSessionDataList> OpenInitializeMapViewSession(string viewId, int? clusterLevel, System.Threading.CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.OpenInitializeMapViewSession(viewId, clusterLevel, cancellationToken);
        }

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

        public virtual async Task<IDataObject> ReloadDataObject(ObjectTypeName objectTypeName, GUID gguid, bool tagAsRecentlyUsed, bool includeMaxJournalId, bool includeIsFavorite, System.Threading.CancellationToken? cancellationToken = null)
        {
            // A reload always reads the server copy, never local storage, so it fails offline even
            // when the record is cached.
            CheckOnlineStatus();
            return await _onlineBackend.ReloadDataObject(objectTypeName, gguid, tagAsRecentlyUsed, includeMaxJournalId, includeIsFavorite, cancellationToken);
        }

        public virtual async Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid,
            IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.SaveDataObjectSmartUserTags(objectTypeName, gguid, addedTags, removedTags,
                cancellationToken);
        }

        public virtual async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // The parent ETag goes through unchanged; any concurrency conflict is detected on the
            // server.
            CheckOnlineStatus();
            await
                _onlineBackend.SaveDependentDataObjects(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects,
                    cancellationToken);
        }

        public virtual async Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // Creates and deletes go over in one call, so both lists are handled by a single
            // server request.
            CheckOnlineStatus();
            await _onlineBackend.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
        }

        public virtual async Task<SmartTagList> SearchSmartTags(SmartTagType? type, string value, string source, string category, string any,
            int? page, int? entriesPerPage, bool includeDeactivated, bool includeStatusFields, CancellationToken? cancellationToken = default (CancellationToken?))
        {
            CheckOnlineStatus();
            return await _onlineBackend.SearchSmartTags(type, value, source, category, any, page, entriesPerPage, includeDeactivated, includeStatusFields, cancellationToken);
        }
    }
}
