using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend
    {
        /// <inheritdoc />
        public async Task<DataObjectList> GetViewContent(ObjectTypeName objectTypeName, GUID gguid, string searchTerm,
            IReadOnlyCollection<SmartTag> smartTags, IReadOnlyCollection<FieldName> fields,
            IEnumerable<IQueryOrdering> orderBy, int page, int entriesPerPage, bool includeDeactivatedContacts,
            CancellationToken? cancellationToken)
        {
            // The connectivity check runs before any request reaches the online backend. This
            // method is async, so anything the check throws is stored in the returned task and is
            // raised only when a caller awaits it, not at the call itself.
            CheckOnlineStatus();
            // Every argument is handed on unchanged, including the nullable cancellation token, so
            // paging and filtering rules are whatever the online backend applies.
            return await _onlineBackend.GetViewContent(objectTypeName, gguid, searchTerm, smartTags, fields, orderBy,
                page, entriesPerPage, includeDeactivatedContacts, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName, int? entriesPerPage)
        {
            CheckOnlineStatus();
            // This overload takes no cancellation token, so once the check passes the request
            // cannot be cancelled from here.
            return await _onlineBackend.GetViewList(objectTypeName, entriesPerPage);
        }

        /// <inheritdoc />
        public async Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID gguid,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetViewObject(objectTypeName, gguid, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetSurveyTemplates(objectTypeName, guid, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetSuggestionRecords(module, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            // The cached ETag is forwarded so the online backend can answer for an icon the caller
            // already holds. This interceptor adds no caching of its own.
            return await _onlineBackend.GetSmartTagIcon(iconId, cachedEtag, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            // Sync info always comes from the online backend here, never from local storage, so it
            // needs a connection even when a cached ETag exists.
            return await _onlineBackend.GetSyncInfo(objectTypeName, cachedEtag, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<BinaryResponse> GetUserImage(GUID guid, int? imageSize, CancellationToken? cancellationToken,
            string ifNoneMatchETag)
        {
            CheckOnlineStatus();
            // The ETag comes after the cancellation token in this signature, unlike the other
            // methods, and is passed on in that same order.
            return await _onlineBackend.GetUserImage(guid, imageSize, cancellationToken, ifNoneMatchETag);
        }

        /// <inheritdoc />
        public async Task<CurrentUserObject> GetUserSelf(string cachedEtag, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetUserSelf(cachedEtag, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetUsers(cachedEtag, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<PermissionOwnerList<UserObject>> GetUsers(
            IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag,
            CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            // This overload narrows the user list by the given object types; the unfiltered
            // overload above passes only the ETag and the token.
            return await _onlineBackend.GetUsers(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<GuessedGender> GuessGender(string christianName, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            // Gender guessing is always done by the online backend, so it needs a connection even
            // for a name already looked up.
            return await _onlineBackend.GuessGender(christianName, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetUvzCompanyInfo(ebidNumber, cancellationToken);
        }
    }
}
