using VelreRa.Data;
using VelreRa.Storage;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor:IBackend
    {
        /// <summary>
        /// Every member of this class awaits the matching call on _onlineBackend and passes its
        /// arguments through unchanged, so an override can read or alter arguments and results
        /// before delegating. Members that are not virtual (UploadFile, DeleteAddressImage, the
        /// distribution list, survey, mail archive, database and invitation calls) cannot be
        /// intercepted by a subclass.
        /// </summary>
        public virtual async Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSmartSearchSettings(cachedEtag, cancellationToken);
        }
        /// <summary>
        /// A cachedEtag of null asks for the full settings; passing the etag of a cached copy lets
        /// the backend answer that nothing changed.
        /// </summary>
        public virtual async Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetCurrencySettings(cachedEtag, cancellationToken);
        }
        public virtual async Task<CountrySettingsObject> GetCountrySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetCountrySettings(cachedEtag, cancellationToken);
        }
        /// <summary>
        /// Loads the specified properties from server.
        /// </summary>
        /// <param name="propertyGroups">The property groups to load.</param>
        /// <param name="cachedEtag">The etag of the cached properties. If provide the backend returns only a result, if the server's cache etag differs from the provided etag.</param>
        /// <param name="cancellationToken">The cancellation token to cancel the operation.</param>
        /// <returns>The cached properties or null if the cached properties match the provided etag.</returns>
        public virtual async Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The result is null when the server's etag equals cachedEtag, so callers must keep
            // using their cached properties in that case instead of treating null as a failure.
            return await _onlineBackend.LoadServerProperties(propertyGroups, cachedEtag, cancellationToken);
        }

        #region virual dependend data objects
        public virtual async Task<IDataObjectList> GetDependentDataObjects(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            ObjectTypeName dependentDataObjectTypeName,
            CancellationToken? cancellationToken = null
            )
        {
            // Dependent records are addressed through their parent's type and guid, not by their
            // own identity.
            return await _onlineBackend.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
        }

        public virtual async Task SaveDependentDataObjects(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            string parentETag,
            ObjectTypeName dependentDataObjectTypeName,
            IDataObjectList dependentObjects,
            CancellationToken? cancellationToken = null
            )
        {
            // parentETag ties the save to the version of the parent the caller last read, so it
            // should come from the same load as the dependent objects being saved.
            await _onlineBackend.SaveDependentDataObjects(
                parentObjectTypeName,
                parentGuid,
                parentETag,
                dependentDataObjectTypeName,
                dependentObjects,
                cancellationToken
                );
        }
        #endregion

        #region file up/download

        /// <summary>
        /// Not virtual, unlike UploadAddressImage, so uploads through this method always reach
        /// _onlineBackend and a subclass cannot intercept them.
        /// </summary>
        public async Task<GUID> UploadFile(IStreamProvider streamProvider, string fileExtension, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.UploadFile(streamProvider, fileExtension, cancellationToken);
        }

        /// <summary>
        /// eTagOfAddressRecord refers to the address record's etag, so the image upload is bound to
        /// the record version the caller holds.
        /// </summary>
        public virtual async Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.UploadAddressImage(guid, streamProvider, mimeType, eTagOfAddressRecord, cancellationToken);
        }

        public async Task DeleteAddressImage(GUID guid, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.DeleteAddressImage(guid, cancellationToken);
        }
        #endregion file up/download

        /// <summary>
        /// usersWithFullAccess holds integer user ids, not GUIDs; the private and public flags are
        /// passed independently, so both may be true or both false.
        /// </summary>
        public virtual async Task<AddressImportResult> ImportContacts(ICrossPlatformFile mappingsFile, ICrossPlatformFile contactsCsvFile, string keyword, bool createPrivateRecords, bool createPublicRecords, IReadOnlyCollection<int> usersWithFullAccess, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.ImportContacts(mappingsFile, contactsCsvFile, keyword, createPrivateRecords, createPublicRecords, usersWithFullAccess, cancellationToken);
        }

        public virtual async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
        }

        /// <summary>
        /// Paging defaults to page 1 with 100 entries, so page 2 covers entries 101 to 200.
        /// searchTerm defaults to an empty string here, whereas the distribution list queries
        /// default it to null.
        /// </summary>
        public virtual async Task<IDataObjectList> GetAvailableProducts(
            string searchTerm = "",
            Query query = null,
            int page = 1,
            int entriesPerPage = 100,
            CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken);
        }

        #region BusinessData

        /// <summary>
        /// Same paging defaults as the other list queries (page 1, 100 entries); fields restricts
        /// the returned columns when given.
        /// </summary>
        public async Task<DataObjectList> GetAddressesForDistributionListAsync(
            GUID distributionListGuid, 
            string searchTerm = null, 
            IReadOnlyCollection<LorleRix.DomainEntity.Tagging.SmartTag> smartTags = null, 
            Query query = null, 
            int page = 1, 
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null, 
            CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetAddressesForDistributionListAsync(distributionListGuid, searchTerm, smartTags, query, page, entriesPerPage, fields, cancellationToken);
        }

        public async Task<DataObjectList> GetDistributionListsForAddressAsync(
            GUID addressGuid, 
            string searchTerm = null,
            IReadOnlyCollection<LorleRix.DomainEntity.Tagging.SmartTag> smartTags = null,
            Query query = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null, 
            CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetDistributionListsForAddressAsync(addressGuid, searchTerm, smartTags, query, page, entriesPerPage, fields, cancellationToken);
        }

        public async Task<DataObjectList> GetAllDistributionListsAsync(
            string searchTerm = null,
            IReadOnlyCollection<LorleRix.DomainEntity.Tagging.SmartTag> smartTags = null,
            Query query = null,
            int page = 1,
            int entriesPerPage = 100, 
            IReadOnlyCollection<FieldName> fields = null, 
            CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetAllDistributionListsAsync(searchTerm, smartTags, query, page, entriesPerPage, fields, cancellationToken);
        }

        /// <summary>
        /// Takes no cancellation token, so once started this call cannot be cancelled through this
        /// layer.
        /// </summary>
        public async Task AddAddressToDistributionList(GUID distributionListGuid, IEnumerable<GUID> addressGuids)
        {
            await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// The params overload lets callers pass single GUIDs directly; the array is handed on as
        /// the array, so an empty call still reaches _onlineBackend with zero addresses rather than
        /// being skipped here.
        /// </summary>
        public async Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids)
        {
            await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// Removes one address per call; there is no batch overload, and no cancellation token is
        /// accepted.
        /// </summary>
        public async Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid)
        {
            await _onlineBackend.DeleteAddressFromDistributionList(distributionListGuid, addressGuid);
        }


        #endregion

        #region Surveis

        public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSurveyTemplates(objectTypeName, guid, cancellationToken);
        }

        public async Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.CreateSurvey(dataObjectGuid, surveyTemplateGuid, cancellationToken);
        }
        #endregion

        #region metadata
        public virtual async Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetSchema(objectTypeName, cancellationToken);
        }
        public virtual async Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetDescription(objectType, cancellationToken);
        }
        #endregion

        /// <summary>
        /// The only member without a cancellation token; the returned stream is passed to the
        /// caller as it comes from _onlineBackend.
        /// </summary>
        public async Task<Stream> GetLoginImage(string name)
        {
            return await _onlineBackend.GetLoginImage(name);
        }

        /// <summary>
        /// The mail is passed as a raw eml stream; the returned GUID identifies the archived
        /// record. cancellationToken defaults to a null Nullable here, the same value the other
        /// members get from null.
        /// </summary>
        public async Task<GUID> ArchiveMail(
            Stream emlContent, 
            ForeignEditPermission foreignEditPermission, 
            CancellationToken? cancellationToken = default)
        {
            return await _onlineBackend.ArchiveMail(emlContent, foreignEditPermission, cancellationToken);
        }

        public async Task<List<DatabaseDescription>> GetServerDatabases (CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetServerDatabases(cancellationToken);
        }

        public async Task SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.SendInvitationManagementRequest(request, cancellationToken);
        }

        /// <summary>
        /// foreignEditPermissionsForObjectType selects the object types whose foreign edit
        /// permissions are included; the overload without it uses only the etag.
        /// </summary>
        public virtual async Task<PermissionOwnerList<GroupObject>> GetGroups(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetGroups(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
        }
        /// <summary>
        /// As with the settings calls, cachedEtag lets the backend skip resending an unchanged
        /// list.
        /// </summary>
        public virtual async Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetUsers(cachedEtag, cancellationToken);
        }
        public virtual async Task<PermissionOwnerList<UserObject>> GetUsers(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetUsers(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
        }

        public virtual async Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetGroups(cachedEtag, cancellationToken);
        }
        public virtual async Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetResources(cachedEtag, cancellationToken);
        }
        public virtual async Task<PermissionOwnerList<ResourceObject>> GetResources(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetResources(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
        }

        #region emails
        /// <summary>
        /// Gets the email view for the provided mail record. If the email is archived or restricted, an exception will be thrown.
        /// </summary>
        /// <param name="emailGguid">The guid of the mail record.</param>
        /// <returns>The email view of the mail.</returns>
        public virtual async Task<BinaryResponse> GetEmail (GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            // Archived or restricted mails raise an exception instead of returning an empty
            // response, so callers need to handle that case.
            return await _onlineBackend.GetEmail(emailGguid, cancellationToken);
        }

        /// <summary>
        /// Gets the plain text email body view for the provided mail record. If the email is archived or restricted, an exception will be thrown.
        /// </summary>
        /// <param name="emailGguid">The guid of the mail record.</param>
        /// <returns>The plain text email body view of the mail.</returns>
        public virtual async Task<BinaryResponse> GetEmailBody (GUID emailGguid, CancellationToken? cancellationToken = default)
        {
            return await _onlineBackend.GetEmailBody(emailGguid, cancellationToken);
        }

        /// <summary>
        /// Gets information about all email attachments for the provided email. If the email is archived or restricted an exception will be thrown.
        /// </summary>
        /// <param name="guid">The guid of the mail record.</param>
        /// <returns>Information about all email attachments.</returns>
        public virtual async Task<DataObjectFileInfoList> GetEmailAttachmentInformation (GUID guid, CancellationToken? cancellationToken = null)
        {
            return await _onlineBackend.GetEmailAttachmentInformation(guid, cancellationToken);
        }

        /// <summary>
        /// Downloads the source of an email attachment for the provided email. If the email is archived or restricted an exception will be thrown.
        /// </summary>
        /// <param name="guid">The guid of the mail record.</param>
        /// <param name="id">The id of the attachment to download.</param>
        /// <param name="outputFile">The file into which the result content will be downloaded to.</param>
        /// <returns>This operation has no return value.</returns>
        public virtual async Task DownloadEmailAttachment (GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // Content is written into outputFile supplied by the caller; nothing is returned, so
            // success is signalled only by the task completing without an exception.
            await _onlineBackend.DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
        }
        #endregion
    }
}
