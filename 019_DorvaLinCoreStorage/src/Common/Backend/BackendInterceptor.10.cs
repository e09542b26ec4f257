using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        public async Task<LoginInformationObject> GetLastLoginInformation()
        {
            // These members have no local source of data. Each one calls CheckOnlineStatus before
            // awaiting the online service, so the online state is checked before any request is
            // issued. Keep this order when adding new members of this kind.
            CheckOnlineStatus();
            return await _onlineBackend.GetLastLoginInformation();
        }

        public async Task<PermissionOwnerList<GroupObject>> GetGroups()
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetGroups();
        }

        public async Task<DataObjectList> GetListForLocation(string sessionId, string tileId,
            string clusterCategory = null, string orderBy = null, bool includeDeactivatedContacts = false,
            CancellationToken? cancellationToken = null)
        {
            // The optional cancellation token is forwarded as it is, so a null token reaches the
            // online service as null.
            CheckOnlineStatus();
            return await _onlineBackend.GetListForLocation(sessionId, tileId, clusterCategory, orderBy,
                includeDeactivatedContacts, cancellationToken);
        }

        public async Task<Stream> GetLoginImage(string name)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetLoginImage(name);
        }

        public async Task<IViewObjectList> GetMapViewList()
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetMapViewList();
        }

        public async Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames,
            string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The cached ETag is passed through untouched, so any comparison with the server's
            // version happens in the online service and not here.
            CheckOnlineStatus();
            return await _onlineBackend.GetMetadata(objectTypeNames, cachedEtag, cancellationToken);
        }

        public async Task<DataObjectList> GetProductPrices(GUID productGuid, int page = -1, int entriesPerPage = 50,
            CancellationToken? cancellationToken = null)
        {
            // Defaults of page = -1 and entriesPerPage = 50 are forwarded as given. Any special
            // meaning of -1 belongs to the online service.
            CheckOnlineStatus();
            return await _onlineBackend.GetProductPrices(productGuid, page, entriesPerPage, cancellationToken);
        }

        public async Task<DataObjectList> GetProductVersions(GUID productGuid,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetProductVersions(productGuid, cancellationToken);
        }

        public async Task<ContactsInGeoTileList> GetReferrals(string sessionId, double? searchCenterLatitude = null,
            double? searchCenterLongitude = null, double? searchRadius = null,
            CancellationToken? cancellationToken = null)
        {
            // The search centre and radius are all optional. Null values are passed through rather
            // than replaced by defaults here.
            CheckOnlineStatus();
            return await _onlineBackend.GetReferrals(sessionId, searchCenterLatitude, searchCenterLongitude,
                searchRadius, cancellationToken);
        }

        public async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid,
            string linkHierarchyId, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
        }

        public async Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription,
            bool considerUncommittedRecords = true, IReadOnlyCollection<FieldName> fields = null,
            CancellationToken? cancellationToken = null)
        {
            // considerUncommittedRecords defaults to true and is forwarded as given. Even though
            // the request goes online, the caller still decides whether uncommitted records are
            // considered.
            CheckOnlineStatus();
            return await _onlineBackend.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                linkQueryDescription, considerUncommittedRecords, fields, cancellationToken);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            Query query = null, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null,
            int page = -1, int entriesPerPage = 50, IReadOnlyCollection<FieldName> fields = null,
            bool needsLinkAttributes = false, bool excludePrivateForeignRecords = true,
            bool includeUncommittedRecords = true, CancellationToken? cancellationToken = null)
        {
            // Every argument, including the defaults page = -1 and entriesPerPage = 50, reaches
            // the online service unchanged; this layer does not interpret or validate paging.
            CheckOnlineStatus();
            return await _onlineBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes,
                excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }

        public async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<GUID> sourceGuids, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query = null,
            string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, int page = -1,
            int entriesPerPage = 50, IReadOnlyCollection<FieldName> fields = null, bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = true, bool includeUncommittedRecords = true,
            CancellationToken? cancellationToken = null)
        {
            // This overload takes a collection of source GUIDs instead of one. The online check
            // and the forwarding stay the same as in the single-GUID version, so any change to one
            // should be mirrored in the other.
            CheckOnlineStatus();
            return await _onlineBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuids, targetObjectTypeName,
                linkQueryDescriptions, query, searchTerm, smartTags, page, entriesPerPage, fields, needsLinkAttributes,
                excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }

        public async Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                linkQueryDescription, cancellationToken);
        }
    }
}
