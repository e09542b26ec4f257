using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend
    {
        #region IXrmBackend Implementation
               #region ICommonBackend

        /// <summary>
        /// Searches the smart tags asynchronous.
        /// </summary>
        /// <returns>The smart tags asynchronous.</returns>
        /// <param name="type">Type.</param>
        /// <param name="value">Value.</param>
        /// <param name="source">Source.</param>
        /// <param name="category">Category.</param>
        /// <param name="any">Any.</param>
        /// <param name="page">Page.</param>
        /// <param name="entriesPerPage">Entries per page.</param>
        /// <param name="includeDeactivated">If set to <c>true</c> include deactivated.</param>
        /// <param name="includeStatusFields">If set to <c>true</c> include status fields.</param>
        public async Task<SmartTagList> SearchSmartTagsAsync(SmartTagType? type, string value, string source, string category, string any, int? page = null, int? entriesPerPage = null, bool includeDeactivated = false, bool includeStatusFields = false, CancellationToken? cancellationToken = null)
        {
            // The online check runs before the backend call, so a call it stops never reaches the
            // backend. Because this method is async, anything CheckOnlineStatus throws is stored
            // in the returned task rather than thrown at the call site, so callers see it only
            // when they await. The same holds for every method in this region.
            CheckOnlineStatus();
            // This forwards through IBackend to SearchSmartTags, not SearchSmartTagsAsync. The
            // interface member has a different name from this wrapper, so a rename on either side
            // must be matched by hand. The nullable token is passed on as given, so null reaches
            // the backend unchanged.
            return await ((IBackend)_onlineBackend).SearchSmartTags(type, value, source, category, any, page, entriesPerPage, includeDeactivated, includeStatusFields, cancellationToken);
        }

        /// <summary>
        /// Updates the data object.
        /// </summary>
        /// <returns>The data object.</returns>
        /// <param name="dataObject">Data object.</param>
        /// <param name="tagAsRecentlyUsed">If set to <c>true</c> tag as recently used.</param>
        public async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false)
        {
            // This call has no cancellation token, so once it has started it can only finish or
            // fail.
            CheckOnlineStatus();
            // This cast goes through ICommonBackend rather than IBackend. The cast selects which
            // interface's member is called, which matters if _onlineBackend implements these
            // members explicitly. Keep the cast that matches the interface declaring the method.
            return await ((ICommonBackend)_onlineBackend).UpdateDataObject(dataObject, tagAsRecentlyUsed);
        }

        /// <summary>
        /// Updates the dependent data object.
        /// </summary>
        /// <returns>The dependent data object.</returns>
        /// <param name="parentObjectTypeName">Parent object type name.</param>
        /// <param name="parentGguid">Parent gguid.</param>
        /// <param name="dataObject">Data object.</param>
        public async Task<DataObjectTag> UpdateDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            // The parent type and parent id are passed as given and are not checked here. Any
            // check on them happens only after the online check succeeds.
            CheckOnlineStatus();
            // This uses the ICommonBackend cast, like UpdateDataObject and UpdateFile. The other
            // forwards in this region cast to IBackend.
            return await ((ICommonBackend)_onlineBackend).UpdateDependentDataObject(parentObjectTypeName, parentGguid, dataObject);
        }

        /// <summary>
        /// Uploads the address image.
        /// </summary>
        /// <returns>The address image.</returns>
        /// <param name="guid">Guid.</param>
        /// <param name="streamProvider">Stream provider.</param>
        /// <param name="mimeType">Mime type.</param>
        /// <param name="eTagOfAddressRecord">E tag of address record.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task UploadAddressImage(GUID guid, VelreRa.Data.IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null)
        {
            // The stream provider is handed on without being read or disposed here, so whoever
            // created it still owns it.
            CheckOnlineStatus();
            // The address record's etag goes through unchanged. Any comparison with the stored
            // record happens in the backend, not in this wrapper.
            await ((IBackend)_onlineBackend).UploadAddressImage(guid, streamProvider, mimeType, eTagOfAddressRecord, cancellationToken);
        }

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <returns>The file.</returns>
        /// <param name="streamProvider">Stream provider.</param>
        /// <param name="fileExtension">File extension.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<GUID> UploadFile(VelreRa.Data.IStreamProvider streamProvider, string fileExtension, CancellationToken? cancellationToken = null)
        {
            // Only the extension is passed with the stream. The returned GUID comes from the
            // backend, not from this wrapper.
            CheckOnlineStatus();
            return await ((IBackend)_onlineBackend).UploadFile(streamProvider, fileExtension, cancellationToken);
        }

        /// <summary>
        /// Updates the file.
        /// </summary>
        /// <returns>The file.</returns>
        /// <param name="objectTypeName">Object type name.</param>
        /// <param name="gguid">Gguid.</param>
        /// <param name="etag">E tag.</param>
        /// <param name="file">File.</param>
        /// <param name="fileExtension">File extension.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task UpdateFile(ObjectTypeName objectTypeName, GUID gguid, string etag, ICrossPlatformFile file, string fileExtension, CancellationToken? cancellationToken = null)
        {
            // The etag and file are passed through without inspection. A null file or etag is not
            // rejected here.
            CheckOnlineStatus();
            // This is an ICommonBackend cast, unlike UploadFile above, which goes through
            // IBackend.
            await ((ICommonBackend)_onlineBackend).UpdateFile(objectTypeName, gguid, etag, file, fileExtension, cancellationToken);
        }

        /// <summary>
        /// Updates the formatted field content.
        /// </summary>
        /// <returns>The formatted field content.</returns>
        /// <param name="objectTypeName">Object type name.</param>
        /// <param name="guid">GUID.</param>
        /// <param name="fieldName">Field name.</param>
        /// <param name="contentStreamProvider">Content stream provider.</param>
        /// <param name="etag">E tag.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task UpdateFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, VelreRa.Data.IStreamProvider contentStreamProvider, string etag, CancellationToken? cancellationToken = null)
        {
            // The field content comes from a stream provider, and its ownership stays with the
            // caller, as in UploadAddressImage.
            CheckOnlineStatus();
            await ((IBackend)_onlineBackend).UpdateFormattedFieldContent(objectTypeName, guid, fieldName, contentStreamProvider, etag, cancellationToken);
        }

        /// <summary>
        /// Updates the recurrent event asynchronous.
        /// </summary>
        /// <returns>The recurrent event asynchronous.</returns>
        /// <param name="objectTypeName">Object type name.</param>
        /// <param name="periodGuid">Period GUID.</param>
        /// <param name="referenceEvent">Reference event.</param>
        /// <param name="tagsToAssign">Tags to assign.</param>
        /// <param name="tagsToUnassign">Tags to unassign.</param>
        /// <param name="linksToAssign">Links to assign.</param>
        /// <param name="linksToUnassign">Links to unassign.</param>
        /// <param name="updateType">Update type.</param>
        public async Task<GUID> UpdateRecurrentEventAsync(ObjectTypeName objectTypeName, GUID periodGuid, IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign, IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign, RecurrentEventUpdateType updateType, CancellationToken? cancellationToken = null)
        {
            // This wrapper is named UpdateRecurrentEventAsync, but it forwards to
            // UpdateRecurrentEvent on IBackend.
            CheckOnlineStatus();
            // The four assign and unassign collections are passed as given. Empty or null
            // collections are handled, or not, by the backend alone.
            return await ((IBackend)_onlineBackend).UpdateRecurrentEvent(objectTypeName, periodGuid, referenceEvent, tagsToAssign, tagsToUnassign, linksToAssign, linksToUnassign, updateType, cancellationToken);
        }

        /// <summary>
        /// Updates the sync data object.
        /// </summary>
        /// <returns>The sync data object.</returns>
        /// <param name="syncDataObject">Sync data object.</param>
        /// <param name="tagAsRecentlyUsed">If set to <c>true</c> tag as recently used.</param>
        public async Task<DataObjectTag> UpdateSyncDataObject(IDataObject syncDataObject, bool tagAsRecentlyUsed = false)
        {
            // This has no cancellation token, the same as UpdateDataObject.
            CheckOnlineStatus();
            return await ((IBackend)_onlineBackend).UpdateSyncDataObject(syncDataObject, tagAsRecentlyUsed);
        }

        #endregion

        #region ICoreBackend

        /// <summary>
        /// Sends the invitation management request.
        /// </summary>
        /// <returns>The invitation management request.</returns>
        /// <param name="request">Request.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null)
        {
            // Only this forward in the file calls _onlineBackend with no interface cast. If that
            // member moves to an explicit interface implementation, this line needs a cast like
            // the others.
            CheckOnlineStatus();
            await _onlineBackend.SendInvitationManagementRequest(request, cancellationToken);
        }

        /// <summary>
        /// Sets the crafty app settings.
        /// </summary>
        /// <returns>The crafty app settings.</returns>
        /// <param name="appId">App identifier.</param>
        /// <param name="scope">Scope.</param>
        /// <param name="values">Values.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task SetCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, CancellationToken? cancellationToken = null)
        {
            // The app id, scope and values are forwarded unchanged. This wrapper does not check
            // the app id.
            CheckOnlineStatus();
            await ((IBackend)_onlineBackend).SetCraftyAppSettings(appId, scope, values, cancellationToken);
        }

        /// <summary>
        /// Sets the event registration state.
        /// </summary>
        /// <returns>The event registration state.</returns>
        /// <param name="registrationGuid">Registration GUID.</param>
        /// <param name="registrationState">Registration state.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task SetEventRegistrationState(GUID registrationGuid, string registrationState, CancellationToken? cancellationToken = null)
        {
            // The registration state is a free string here. It is not checked before forwarding.
            CheckOnlineStatus();
            await ((IBackend)_onlineBackend).SetEventRegistrationState(registrationGuid, registrationState, cancellationToken);
        }

        /// <summary>
        /// Smarts the search.
        /// </summary>
        /// <returns>The search.</returns>
        /// <param name="searchTerm">Search term.</param>
        /// <param name="objectTypeNames">Object type names.</param>
        /// <param name="page">Page.</param>
        /// <param name="entriesPerPage">Entries per page.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<SmartSearchResult> SmartSearch(string searchTerm, IEnumerable<ObjectTypeName> objectTypeNames, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
        {
            // Unlike SearchSmartTagsAsync, page and entriesPerPage are required ints here, not
            // nullable. Zero or negative values are passed on unchecked.
            CheckOnlineStatus();
            return await ((IBackend)_onlineBackend).SmartSearch(searchTerm, objectTypeNames, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        /// Uvzs the company name search.
        /// </summary>
        /// <returns>The company name search.</returns>
        /// <param name="companyNameQuery">Company name query.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null)
        {
            // The query string is forwarded as is. A null or empty query is not handled here.
            CheckOnlineStatus();
            return await ((IBackend)_onlineBackend).UvzCompanyNameSearch(companyNameQuery, cancellationToken);
        }
        #endregion
        #endregion
    }
}
