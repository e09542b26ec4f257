using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Data.Settings;
using LorleRix.Backend;
using LorleRix.Backend.Common;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Filtering;
using LorleRix.DomainEntity.Projection;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Rest;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// Intercepts backend calls that should be run offline.
    /// Invokes the appropriate backend for the task, depending on current online/offline switch (variable ApplicationSettings.IsOffline)
    /// </summary>
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        #region settings
        // -------------------------------------------------------------
        //  Settings
        // -------------------------------------------------------------

        public async Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            // Each method here checks the online status before it touches the online backend. That
            // way a request never starts while the device is offline. CheckOnlineStatus is defined
            // elsewhere in this partial class, so what it does on failure is not visible here.
            // Callers should not assume a null result when offline.
            this.CheckOnlineStatus();
            // The cached etag is passed through unchanged. The online backend decides whether the
            // cached copy is still current.
            return await this._onlineBackend.GetDossierSettings(includePlusInfo, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// All members of this partial follow the same two-step pattern. First check, then delegate
        /// to the online backend. Keep that order in any new method, because delegating first would
        /// send the request before the offline case is caught.
        /// </summary>
        public async Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetGeneralSettings(cachedEtag, cancellationToken);
        }

        #endregion

        #region groups

        /// <summary>
        /// This overload passes no object types, so no foreign edit permission filter is applied
        /// here.
        /// </summary>
        public async Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetGroups(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// The object type sequence is passed through as given. An empty or null sequence is
        /// handled by the online backend, not here.
        /// </summary>
        public async Task<PermissionOwnerList<GroupObject>> GetGroups(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetGroups(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
        }

        #endregion

        #region metadata/description

        public async Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetDescription(objectType, cancellationToken);
        }

        #endregion

        #region new methods

        /// <summary>
        /// This is the only method in this partial without a cancellation token. The request cannot
        /// be cancelled by the caller.
        /// </summary>
        public async Task<DataObjectList> GetDuplicatedAddressCandidates(IDataObject dataObject)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetDuplicatedAddressCandidates(dataObject);
        }

        #endregion

        #region email related

        #region backend tasks

        /// <summary>
        /// Paging values and filters are forwarded unchanged. Nothing here validates page or
        /// entriesPerPage, so zero or negative values reach the online backend as they are.
        /// </summary>
        public async Task<DataObjectList> GetDistributionListsForAddressAsync(GUID addressGuid, string searchTerm, IReadOnlyCollection<SmartTag> smartTags, Query query, int page, int entriesPerPage, IReadOnlyCollection<FieldName> fields, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetDistributionListsForAddressAsync(addressGuid, searchTerm, smartTags, query, page, entriesPerPage, fields, cancellationToken);
        }

        #endregion

        #region endpoint-only tasks

        /// <summary>
        /// The email content is returned as a binary response from the online backend. No local
        /// copy is used, so this fails whenever the device is offline.
        /// </summary>
        public async Task<BinaryResponse> GetEmail(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetEmail(emailGguid, cancellationToken);
        }

        public async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetEmailAttachmentInformation(guid, cancellationToken);
        }

        public async Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetEmailBody(emailGguid, cancellationToken);
        }

        #endregion

        #endregion

        #region crafty related

        /// <summary>
        /// The formatted content comes from the server only. Offline callers have to handle the
        /// online check instead of getting a local rendering.
        /// </summary>
        public async Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetFormattedFieldContent(objectTypeName, guid, fieldName, cancellationToken);
        }

        public async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);
        }

        #endregion

        /// <summary>
        /// Dossier paging and ordering are forwarded unchanged. An empty object type list or empty
        /// ordering list is left to the online backend.
        /// </summary>
        public async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> objectTypes, string searchTerm, IEnumerable<IQueryOrdering> orderBy, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
        {
            this.CheckOnlineStatus();

            return await this._onlineBackend.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage, cancellationToken);
        }
    }
}
