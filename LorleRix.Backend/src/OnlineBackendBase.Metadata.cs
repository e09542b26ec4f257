/*
 * Exposes the backend's read and write operations for users, settings, permissions, linked and
 * dependent records, uploads, images, surveys and reports by building REST call objects and
 * running them through the shared Client. Each public method here that reaches the server runs the
 * call inside TryCatchUnauthorizedAsync, either directly or by delegating to another method that
 * does. The shared serializers and BackendDateTimeHandler are handed to the calls that need query,
 * team or tag filters turned into request data. Context is used when posting dependent records.
 * The overload of GetLinkedDataObjects that takes several source GUIDs turns them into a query
 * filter and forwards to the single-GUID overload.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Services.Dates;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.TimeInfos;
using System;
using System.IO;
using IStreamProvider = VelreRa.Data.IStreamProvider;

namespace LorleRix.Backend
{
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        #region IdList

        /// <summary>
        /// Builds, but does not run, a paged call that lists objects of one type within a start and
        /// end time, with optional ordering and team filter.
        /// </summary>
        private RestCall<DataObjectList> CreateGetDataObjectsByIntervalRestCall(
            ObjectTypeName objectTypeName,
            DateTime intervalStartTime,
            DateTime intervalEndTime,
            string orderByField,
            int page,
            int entriesPerPage,
            IReadOnlyCollection<FieldName> fields,
            TeamFilter teamFilter)
        {
            // A Query is created only when there is an ordering or a team filter. For example, an
            // empty orderByField with a null teamFilter gives a null Query. An orderByField of
            // "NAME" with no team filter gives a Query with one ascending-by-default ordering on
            // NAME and a null TeamFilter.
            Query query = ((string.IsNullOrEmpty(orderByField)) && (teamFilter == null))
                             ? null
                             : new Query
                             {
                                 OrderBy = string.IsNullOrEmpty(orderByField) ? null : new[] { new QueryOrdering { Field = (FieldName)orderByField } },
                                 TeamFilter = teamFilter
                             };

            // The serializers and date handler go through the constructor, while paging, field
            // selection and the query are set by the initializer once the call object exists.
            return new GetDataObjectsByIntervalRestCall(
                QueryFilterSerializer, 
                TeamFilterSerializer, 
                SmartTagFilterSerializer, 
                BackendDateTimeHandler, 
                objectTypeName, 
                intervalStartTime, 
                intervalEndTime)
            {
                Page = page,
                EntriesPerPage = entriesPerPage,
                Fields = fields,
                Query = query
            };
        }
           
        #endregion IdList
        
        #region IDataObjectList

        /// <summary>
        /// Fetches one page of records of the target type linked to a single source record, with
        /// optional link descriptions, query, search term and smart tags. The defaults are page 1
        /// and 100 entries per page.
        /// </summary>
        public async Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
            Query query = null,
            string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = default(CancellationToken?))
        {
            // The factory result is cast to GetLinkedDataObjectsRestCall before execution. If the
            // factory returned another type, the cast would throw InvalidCastException inside the
            // wrapped lambda.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync((GetLinkedDataObjectsRestCall)GetLinkedDataObjectsRestCall.Create(
                TeamFilterSerializer,
                QueryFilterSerializer,
                SmartTagFilterSerializer,
                BackendDateTimeHandler,
                sourceObjectTypeName,
                sourceGuid,
                targetObjectTypeName,
                linkQueryDescriptions,
                query,
                searchTerm,
                smartTags,
                page,
                entriesPerPage,
                fields,
                needsLinkAttributes,
                excludePrivateForeignRecords,
                includeUncommittedRecords), 
                cancellationToken));
        }

        /// <summary>
        /// Not async: it rewrites the query and returns the task of the single-GUID overload
        /// directly, so the server call and its unauthorized handling happen there.
        /// </summary>
        public Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<GUID> sourceGuids,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
            Query query = null,
            string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool needsLinkAttributes = false,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = default(CancellationToken?))
        {
            // Limits results to links whose SOURCE.GGUID is one of the given GUIDs, using an In
            // comparison over the whole collection.
            IQueryFilter sourceFilter = new GuidsComparisonFilter((FieldName)"SOURCE.GGUID", ComparisonOperator.In, sourceGuids);

            if (query == null)
            {
                // With no caller query, the source filter becomes the only filter.
                query = new Query
                {
                    Filter = sourceFilter
                };
            }
            else
            {
                // The caller's query is cloned before its Filter is replaced, so the object passed
                // in keeps its own filter. An existing filter F becomes And(F, source filter), and
                // a query without a filter just gets the source filter.
                query = query.Clone();
                query.Filter = (query.Filter == null) ? sourceFilter : new LogicFilter(LogicFilterType.And, query.Filter, sourceFilter);
            }

            // A null GUID is passed as the single source, because the set of source records is
            // carried by the filter built above.
            return GetLinkedDataObjects(
                sourceObjectTypeName,
                (GUID)null,
                targetObjectTypeName,
                linkQueryDescriptions,
                query,
                searchTerm,
                smartTags,
                page,
                entriesPerPage,
                fields,
                needsLinkAttributes,
                excludePrivateForeignRecords,
                includeUncommittedRecords,
                cancellationToken);
        }
      
        #endregion IDataObjectList

        #region User

        public async Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Reads the current user as a CurrentUserObject, with the single parameter pair
            // User=self.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new ReadObjectRestCall<CurrentUserObject>(ParameterDictionary.FromPairs(new KeyValuePair<string, string>("User", "self"))), cancellationToken));
        }

        #endregion

        #region BinaryObject

        public async Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            // Returns the content of one field of one record as a BinaryResponse.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetFormattedFieldContentRestCall(objectTypeName, guid, fieldName), cancellationToken));
        }

        #endregion

        #region UploadObject

        #endregion

        #region AddressFieldRelationList
        
        public async Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Reads the address field relation list with a parameterless read call.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new ReadObjectRestCall<AddressFieldRelationList>(), cancellationToken));
        }

        #endregion

        #region Settings

        public async Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Each settings getter picks its call through a dedicated factory on
            // GetSettingsRestCall that matches the requested settings type.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(GetSettingsRestCall<GeneralSettingsObject>.CreateGeneral(), cancellationToken));
        }

        public async Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // includePlusInfo is the only option forwarded to the dossier settings call.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(GetSettingsRestCall<DossierSettingsObject>.CreateDossier(includePlusInfo), cancellationToken));
        }

        public async Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(GetSettingsRestCall<SmartSearchSettingsObject>.CreateSmartSearch(), cancellationToken));
        }

        public async Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(GetSettingsRestCall<CurrencySettingsObject>.CreateCurrency(), cancellationToken));
        }

        public async Task<CountrySettingsObject> GetCountrySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(GetSettingsRestCall<CountrySettingsObject>.CreateCountry(), cancellationToken));
        }
       
        public async Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Loads server properties limited to the named property groups.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetObjectPropertiesRestCall<ServerProperties>(propertyGroups), cancellationToken));
        }

        #endregion

        #region DataObject

        public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = null)
        {
            // Lists the records of the dependent type that belong to the given parent record,
            // using a call built by DataObjectList.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(DataObjectList.CreateRestCallInstance(parentObjectTypeName, parentGuid, dependentDataObjectTypeName), cancellationToken));
        }

        public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects, CancellationToken? cancellationToken = null)
        {
            // Posts the dependent records under the parent, sending the parent's ETag along with
            // Context. No result is returned.
            await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(RestCall.CreateForPost(Context, parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects), cancellationToken));
        }

        #endregion

        #region Document

        public async Task<GUID> UploadFile(IStreamProvider streamProvider, string fileExtension, CancellationToken? cancellationToken = null)
        {
            // Uploads the stream with the given file extension and returns the GUID that the
            // server response yields.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new UploadFileRestCall(streamProvider, fileExtension), cancellationToken));
        }

        #endregion

        #region Address

        public async Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null)
        {
            // The object type is fixed to "Address". The address record's ETag is sent with the
            // image stream and MIME type.
            await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new UploadAddressImageRestCall("Address", guid, streamProvider, mimeType, eTagOfAddressRecord), cancellationToken));
        }

        public async Task DeleteAddressImage(GUID guid, CancellationToken? cancellationToken = null)
        {
            // Removes the image of the address with this GUID, again under the fixed "Address"
            // type.
            await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new DeleteAddressImageRestCall("Address", guid), cancellationToken));
        }

        public async Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid, CancellationToken? cancellationToken = null)
        {
            // Sends the positions, the changed field and its new value, and the address GUID. It
            // returns the list that comes back from the server rather than changing the list
            // passed in.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new RecalculateOpportunityPositionsRestCall(opportunityPositions, newValue, changedField, addressGuid), cancellationToken));
        }

        #endregion

        #region SurveyTemplate

        public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null)
        {
            // Lists the survey templates available for one record of the given type.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetSurveyTemplatesRestCall(objectTypeName, guid), cancellationToken));
        }

        public async Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null)
        {
            // Creates a survey for a record from a chosen template. Nothing is returned.
            await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new CreateSurveyRestCall(dataObjectGuid, surveyTemplateGuid), cancellationToken));
        }

        #endregion

        #region ReportTemplate

        public async Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName)
        {
            // This method takes no cancellation token, so ExecuteCallAsync is called without one.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetReportTemplatesRestCall(objectTypeName)));
        }

        #endregion
        #region ServerSupportedLanguage

        public async Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Reads the list of languages the server supports with a parameterless read call.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new ReadObjectRestCall<ServerSupportedLanguageList>(), cancellationToken));
        }

        #endregion

        #region Reports

        public async Task GenerateReport(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile, bool requestDocumentGuids = false, bool requestMetadata = true, bool requestContent = true, IReadOnlyCollection<FieldName> requestedFields = null, CancellationToken? cancellationToken = null)
        {
            // The report for the record and template is written into outputFile. The flags choose
            // whether document GUIDs, metadata and content are requested, and requestedFields
            // narrows the fields included.
            await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GenerateReportRestCall(dataObjectGuid, templateGuid, outputFile, requestDocumentGuids, requestMetadata, requestContent, requestedFields), cancellationToken));
        }

        #endregion

        #region Permission

        public virtual async Task<PermissionOwnerList<UserObject>> GetUsers(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Reads all users along with foreign edit permissions for the listed object types. It
            // is virtual, so a derived backend can replace it.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetAllPermissionOwnerRestCall<UserObject>(foreignEditPermissionsForObjectType), cancellationToken));
        }

        public virtual async Task<PermissionOwnerList<GroupObject>> GetGroups(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetAllPermissionOwnerRestCall<GroupObject>(foreignEditPermissionsForObjectType), cancellationToken));
        }

        public virtual async Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Same user listing as above, but without object-type permission details.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetAllPermissionOwnerRestCall<UserObject>(), cancellationToken));
        }

        public async Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Unlike the other three permission-owner getters, this one is not virtual, so derived
            // classes cannot override it.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetAllPermissionOwnerRestCall<GroupObject>(), cancellationToken));
        }

        #endregion

        #region Logo
        public async Task<Stream> GetLoginImage(string name)
        {
            // Fetches the named login image as a Stream. As with the report templates, no
            // cancellation token is passed.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetLoginImageRestCall(name)));
        }
        #endregion

        public async Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Resources are read through the same permission-owner call as users and groups, typed
            // to ResourceObject.
            return await TryCatchUnauthorizedAsync(() => Client.ExecuteCallAsync(new GetAllPermissionOwnerRestCall<ResourceObject>(), cancellationToken));
        }
    }
}
