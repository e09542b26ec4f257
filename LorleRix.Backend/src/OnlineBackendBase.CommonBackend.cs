using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Query;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.DocumentEdit;

namespace LorleRix.Backend
{
    /// <summary>
    /// The online backend implements both the <see cref="ICommonBackend"/> and <see cref="IMetadataBackend"/>.
    /// </summary>
    /// <seealso href="metadata-backend.html" />
    /// <seealso href="../backend/common-backend.html" />
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <summary>
        /// Gets all existing PermissionOwners from the backend he is connected with (downloaded from it).
        /// <para>
        /// For each resource, which is related to a project of another organization (the resource has a <see cref="PermissionOwner.LocalGuid" />), 
        /// 'ObjectGuid' foreign edit permissions for every object of that type are included - a user is always allowed to edit an object which he has created himself.
        /// You can specify which foreign object types should be included by specifying its type names: <paramref name="foreignEditPermissionsForObjectType"/>
        /// These permissions are NOT saved to the backend on <see cref="ICommonBackend.SaveResources" />, they only exist locally.
        /// </para>
        /// <para>
        /// Include the downloaded etag (the token sent by the backend for the list it sent) to quickly check whether something got changed (on the backends side). If nothing
        /// has changed, <c>null</c> is returned (you still have the current data - to be queried via <see cref="ICommonBackend.GetAllPermissionOwners"/>).
        /// </para>
        /// If an exception is thrown, the data is stays untouched.
        /// </summary>
        /// <remarks>
        /// The returned <see cref="PermissionOwnerList{TResourceObject}.Items"/> has owner implementations of types <see cref="FullResource" /> and <see cref="Organization" />.
        /// The <see cref="PermissionOwnerList{TResourceObject}.AggregatedEtag"/> is the same for all owners.
        /// </remarks>
        /// <exception cref="BackendException" />
        public virtual async Task<PermissionOwnerList<ResourceObject>> GetResources(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null,
            CancellationToken? cancellationToken = null)
        {
            // get from server
            var call = new GetResourcesWithForeignEditPermissionsRestCall();
            call.GrantedForeignEditPermissionTypes.AddRange(foreignEditPermissionsForObjectType);
            var box = await RunCallWithResultAsync(call, cancellationToken);

            // check if the new etag is the same as the cached etag (nothing changed)
            if (cachedEtag == box.ETag)
                return null;

            // The etag of the whole list is on the box. Pass this value back as cachedEtag on the
            // next call so that an unchanged list can be detected.
            return box;
        }

        /// <summary>
        /// See <see cref="IRestBackend" />
        /// </summary>
        public async Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // A document's content is the file of its Document record, written to outputFile, and
            // nothing is returned.
            await DownloadDataObjectFile(ObjectTypeNames.Document, gguid, outputFile, cancellationToken);
        }

        /// <summary>
        /// Downloads a file attached to a data object (not a document or an email body - please use other functions for those - they handle versions etc.).
        /// </summary>
        /// <remarks>
        /// The file does not have to be attached explicitly to the object (via 'attach'), it just has to be an 'inbound' representative.
        /// </remarks>
        /// <param name="objectTypeName">the object type of the object that has the file attached ('Inbound', like "filename", must exist)</param>
        /// <param name="gguid">the object'd guid</param>
        /// <param name="outputFile">the file to save the content of the attached file to - its own name is discarded (and exchanged for the original name on the server)</param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="BackendException" />
        public async Task DownloadDataObjectFile(ObjectTypeName objectTypeName, GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // The content is written to outputFile, and the name of that file is replaced by the
            // original name from the server.
            await RunCallWithResultAsync(new DownloadDataObjectFileRestCall(objectTypeName, gguid, outputFile), cancellationToken);
        }

        /// <summary>
        /// Start a smart search on the backend. The search can include multiple object types. It is highly optimized, but may be less accurate since it uses a condensed list of fields and values.
        /// </summary>
        /// <param name="searchTerm">the term to search for - do not encapsulate this in "%", the backend does this itself</param>
        /// <param name="objectTypeNames">object type names to search in order of priority - e.g. ["person", "company"]</param>
        /// <param name="page">the page to retrieve, the first is 1</param>
        /// <param name="entriesPerPage">the amount of records to fetch per page</param>
        /// <exception cref="BackendException" />
        public async Task<SmartSearchResult> SmartSearch(string searchTerm, IEnumerable<ObjectTypeName> objectTypeNames, int page = 1, int entriesPerPage = 50, CancellationToken? cancellationToken = null)
        {
            // page counts from 1, not 0. entriesPerPage defaults to 50, while the dossier and list
            // calls in this class default to 100.
            var restCall = new SmartSearchRestCall(searchTerm, objectTypeNames, page, entriesPerPage);
            return await RunCallWithResultAsync(restCall, cancellationToken);
        }

        /// <summary>
        /// Retrieve recently used data objects from the past depending on the active user permission setting LAST_OPENED.
        /// </summary>
        /// <param name="objectTypeName">object type name of the object type that should be retrieved (i.e. address, person, ...)</param>
        /// <param name="fields">fields to include in the records returned by the server</param>
        /// <param name="query">if specified, only data objects are fetched that meet this query - you can't use OR or not logic or relations</param>
        /// <param name="limit">if specified a maximum of this many data objects is fetched</param>
        /// <exception cref="BackendException" />
        public async Task<IDataObjectList> GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, IReadOnlyCollection<FieldName> fields = null, Query query = null, int? limit = null, CancellationToken? cancellationToken = null)
        {
            // fields, query and limit are optional. A null value is passed on to the rest call,
            // which decides what null means; the call has no limit, so at most limit records of
            // the answer are kept.
            var restCall = new GetRecentlyUsedDataObjectListRestCall(QueryModifierService, QueryFilterSerializer, objectTypeName) { Fields = fields, Query = query };
            var result = await RunCallWithResultAsync(restCall, cancellationToken);
            return limit.HasValue && result != null ? new DataObjectList(result.Take(limit.Value)) : result;
        }

        /// <summary>
        /// Generates an automatic number for the given field of the given source object type.
        /// </summary>
        /// <param name="sourceObjectTypeName">the type name of the object (a standard) that is the source object for the automatic numbering</param>
        /// <param name="fieldName">the name of the field of the standard that save the automatic numbering</param>
        /// <exception cref="BackendException"></exception>
        public async Task<AutoNumber> GenerateAutoNumber(ObjectTypeName sourceObjectTypeName, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            // A new number is generated on the server for each call, so calling this twice gives
            // two separate results.
            return await RunCallWithResultAsync(new GetAutoNumberRestCall(sourceObjectTypeName, fieldName), cancellationToken);
        }

        /// <summary>
        /// Gets the dossier for the given data object. It contains all mail and appointments linked to the object.
        /// </summary>
        /// <param name="objectTypeName">the object type name of the object to get the dossier of</param>
        /// <param name="gguid">the object'd gguid</param>
        /// <param name="objectTypes">optional - restrict query to certain object types (if specified, a take of 100 is used)</param>
        /// <param name="searchTerm">optional - search this term in the emails</param>
        /// <param name="orderBy">optional - orders the returned objects</param>
        /// <param name="page">page for the result</param>
        /// <param name="entriesPerPage">entries per page</param>
        /// <exception cref="BackendException" />
        public async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> objectTypes = null, string searchTerm = null, IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // orderBy is copied into a list here, so the sequence is enumerated once. A null orderBy
            // stays null and is passed on as null.
            var result = await LoadDossierAsync(objectTypeName, gguid, objectTypes, page, entriesPerPage, searchTerm, cancellationToken, orderBy?.ToList());
            return result;
        }

        /// <summary>
        /// Loads the dossier for the given collection and optionally includes the dossier of the collection's corporate.
        /// </summary>
        /// <param name="gguid">the collection'd gguid</param>
        /// <param name="includeCorporateDossier">include the dossier of the collections corporate too</param>
        /// <param name="objectTypes">optional - restrict query to certain object types (if specified, a take of 100 is used)</param>
        /// <param name="searchTerm">optional - search this term in the emails</param>
        /// <param name="page">page for the result</param>
        /// <param name="entriesPerPage">entries per page</param>
        /// <exception cref="BackendException" />

        public async Task<DataObjectList> GetCollectionDossier(GUID gguid, bool includeCorporateDossier, IEnumerable<ObjectTypeName> objectTypes = null, string searchTerm = null, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // includeCorporateDossier is passed straight to the rest call, which decides whether
            // the corporate entries are merged in. Unlike GetDossier, this method has no ordering
            // parameter.
            var result = await GetCollectionDossierAsync(gguid, includeCorporateDossier, objectTypes, searchTerm, page, entriesPerPage, cancellationToken);
            return result;
        }

        /// <summary>
        /// This call takes no cancellation token, so it runs with whatever default
        /// RunCallWithResultAsync uses and cannot be cancelled by the caller.
        /// </summary>
        public async Task<JournalInfoList> GetJournalInfo(ObjectTypeName objectTypeName, IEnumerable<GUID> guids)
        {
            var restCall = new JournalInfoRestCall(TeamFilterSerializer, objectTypeName, guids);
            return await RunCallWithResultAsync(restCall);
        }

        /// <summary>
        /// Like GetJournalInfo, this call cannot be cancelled by the caller, because no token is
        /// passed on.
        /// </summary>
        public async Task<DataObjectList> GetMultipleDataObjects(ObjectTypeName objectTypeName, IEnumerable<GUID> guids)
        {
            var restCall = new MultiGetRestCall(objectTypeName, guids);
            return await RunCallWithResultAsync(restCall);
        }

        /// <summary>
        /// Splits a list into consecutive chunks of at most pageSize items, keeping the original
        /// order. For example, 250 items with a pageSize of 100 give chunks of 100, 100 and 50
        /// items. An empty list gives an empty result. pageSize must be positive, because with zero
        /// the index never advances and the loop does not end.
        /// </summary>
        static List<List<T>> DivideListForSmallerLists<T>(List<T> theBigList, int pageSize)
        {
            var subLists = new List<List<T>>();
            int big = theBigList.Count;
            for (int i = 0; i < big; i += pageSize)
            {
                // Math.Min trims the last chunk to the items that remain, so GetRange never reads
                // past the end. At i = 200 with 250 items, it takes 50 items and not 100.
                subLists.Add(theBigList.GetRange(i, Math.Min(pageSize, (big - i))));
            }
            return subLists;
        }
        #region Links

        /// <summary>
        /// Returns the links between two data objects.
        /// </summary>
        /// <exception cref="BackendException" />
        public async Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, CancellationToken? cancellationToken = null)
        {
            // linkQueryDescription describes which links between source and target are returned.
            var getLinksRest = new GetLinksRestCall(sourceObjectTypeName, sourceGuid)
            {
                TargetObjectTypeName = targetObjectTypeName,
                Attribute = linkQueryDescription?.Attribute,
                SourceRole = linkQueryDescription?.SourceRole,
                TargetRole = linkQueryDescription?.TargetRole
            };
            var linkTableObjects = await RunCallWithResultAsync(getLinksRest, cancellationToken);

            // The link table holds each link once in table order; it is turned so that the source
            // record stands on the left, and only links in the asked direction are kept.
            var links = linkTableObjects
                .Select(linkTableObject => linkTableObject.Left.ObjectTypeName == sourceObjectTypeName && linkTableObject.Left.Guid == sourceGuid
                    ? new LinkObject(linkTableObject.Left.ObjectTypeName, linkTableObject.Left.Guid, linkTableObject.Left.Role,
                                     linkTableObject.Right.ObjectTypeName, linkTableObject.Right.Guid, linkTableObject.Right.Role,
                                     linkTableObject.Direction.ToLinkDirection(), linkTableObject.Attribute)
                    : new LinkObject(linkTableObject.Right.ObjectTypeName, linkTableObject.Right.Guid, linkTableObject.Right.Role,
                                     linkTableObject.Left.ObjectTypeName, linkTableObject.Left.Guid, linkTableObject.Left.Role,
                                     linkTableObject.Direction.Reverse().ToLinkDirection(), linkTableObject.Attribute))
                .Where(linkObject => linkQueryDescription?.Direction == null || linkObject.Direction == linkQueryDescription.Direction.Value);
            return new LinkObjectList(links);
        }

        /// <summary>
        /// Creates and / or deletes multiple links at once.
        /// </summary>
        /// <exception cref="Backend.InvalidInputValueBackendException">one of the links is a partner link (this is not supported by the server)</exception>
        /// <exception cref="BackendException" />
        public async Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete, CancellationToken? cancellationToken = null)
        {
            // Deletions and creations go out link by link; a partner link in either collection is
            // rejected as described in the exceptions above.
            await SaveLinksAsync(linksToDelete, linksToCreate, cancellationToken);
        }

        /// <summary>
        /// Deletes a link.
        /// </summary>
        /// <param name="link">the link object to delete</param>
        /// <exception cref="BackendException" />
        public async Task DeleteLink(LinkObject link, CancellationToken? cancellationToken = null)
        {
            // Deletes the one given link object through its own call, separate from the batch in
            // SaveLinks.
            await DeleteLinkObjectAsync(link, cancellationToken);
        }
        #endregion

        #region Personal tab
        /// <summary>
        /// Resolves gender and language specific properties based on name and other data objects: salutation letter, salutation form etc
        /// </summary>
        /// <exception cref="BackendException" />
        public async Task<GuessedGenderAndSalutation> GuessGenderAndSalutation(string name, string christianName, string preferredLanguage, string gender, string namePrefix = null)
        {
            // No cancellation token is accepted or forwarded here. namePrefix is optional and is
            // passed on as null when it is not given.
            return await RunCallWithResultAsync(new GuessGenderAndSalutationRestCall(name, christianName, preferredLanguage, gender, namePrefix));
        }
        #endregion

        #region Country tab

        /// <summary>
        /// Queries the backend for information about salutations for a special country, returns <see cref="SalutationsCollection"/>.
        /// </summary>
        /// <exception cref="BackendException" />
        public async Task<SalutationsCollection> GetSalutationsForCountry(string countryCode, CancellationToken? cancellationToken = null)
        {
            // countryCode is passed through unchanged, and any format check is left to the rest
            // call.
            return await RunCallWithResultAsync(new GetMultipleSalutationsByCountryRestCall(countryCode), cancellationToken);
        }
        #endregion

        #region Suggestion tab
        /// <summary>
        /// Returns suggested records for the given module.
        /// </summary>
        /// <param name="module">The module for which the suggestions will be returned. Possible values are all standards existing in the current organization structure.</param>
        /// <exception cref="BackendException" />
        /// <returns>Returns a list all suggested records (with the fields in <see cref="FieldNames.ForSuggestionList"/>).</returns>
        public async Task<DataObjectList> GetSuggestionRecords(string module, CancellationToken? cancellationToken = null)
        {
            // module is a plain string, not an ObjectTypeName, and is forwarded without
            // validation.
            return await RunCallWithResultAsync(new GetSuggestedRecordsRestCall(module), cancellationToken);
        }

        #endregion

        #region Products
        /// <summary>
        /// Returns versions of the Product (<see cref="ObjectTypeNames.ProductVersion"/>) for the given product <paramref name="productGuid"/>.
        /// </summary>
        public async Task<DataObjectList> GetProductVersions(GUID productGuid, CancellationToken? cancellationToken = null)
        {
            // Versions are returned in one call, with no paging parameters.
            return await RunCallWithResultAsync(new GetProductVersionsRestCall(productGuid), cancellationToken);
        }

        /// <summary>
        /// Returns prices (<see cref="ObjectTypeNames.ProductPrice"/>) of the Product (<see cref="ObjectTypeNames.Product"/>) for the given product <paramref name="productGuid"/>.
        /// </summary>
        public async Task<DataObjectList> GetProductPrices(GUID productGuid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            // Prices are paged, with page counting from 1 and 100 entries per page by default.
            return await RunCallWithResultAsync(new GetProductPricesRestCall(productGuid, page, entriesPerPage), cancellationToken);
        }
        #endregion

        #region Images
        /// <inheritdoc/>
        /// <exception cref="BackendException" />
        public virtual async Task DownloadDataObjectImage(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile, int? maxWidth = null, int? maxHeight = null, CancellationToken? cancellationToken = null)
        {
            // maxWidth and maxHeight are optional limits forwarded to the rest call. Null means no
            // limit is passed for that dimension.
            await RunCallWithResultAsync(new GetDataObjectImageRestCall(objectTypeName, guid, outputFile, maxWidth, maxHeight), cancellationToken);
        }
        #endregion

        #region Calendar
        /// <inheritdoc />
        /// <exception cref="BackendException" />
        public Task<ConflictingItemsDictionary>
            ExecuteFreeBusySearch(
                DateTime startTime, 
                DateTime endTime, 
                IEnumerable<GUID> permissionOwnerGuids, 
                IEnumerable<ObjectTypeName> objectTypeNamesToSearch, 
                IEnumerable<DataObjectTag> excludedObjects,
                CancellationToken? cancellationToken = null)
        {
            // This method is not async and returns the task of the call directly. An exception
            // thrown while building the rest call is therefore raised synchronously to the caller,
            // not stored in the returned task.
            return
                RunCallWithResultAsync(
                    new SmartSearchFreeBusyRestCall(startTime, endTime, permissionOwnerGuids, objectTypeNamesToSearch,
                        excludedObjects), cancellationToken: cancellationToken);
        }

        /// <inheritdoc />
        /// <exception cref="BackendException" />
        public async Task<DataObjectList> GetConflictingAppointments(DateTime startTime, DateTime endTime, IEnumerable<int> permissionOwnerIds, GUID excludedAppointmentGuid, CancellationToken? cancellationToken = null)
        {
            // Unlike ExecuteFreeBusySearch, which takes guids, the permission owners here are
            // given as integer ids. Exactly one appointment guid can be excluded.
            var restCall = new GetConflictingAppointmentsRestCall(startTime, endTime, permissionOwnerIds, excludedAppointmentGuid);
            return await RunCallWithResultAsync(restCall, cancellationToken);
        }

        #endregion

        #region Distribution Lists

        /// <summary>
        /// Returns all Addresses for a given distribution list if called with the guid <paramref name="distributionListGuid"/>, otherwise if it's called without guid returns all DistributionListMembers (<see cref="ObjectTypeNames.DistributionListMember"/>) which are standards (addresses or persons) for the current distribution list.
        /// </summary>
        public async Task<DataObjectList> GetAddressesForDistributionListAsync(GUID distributionListGuid, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, Query query = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null)
        {
            // The guid, search term, smart tags, query, paging and fields are all forwarded to one
            // rest call, and filtering is done there.
            var call = new GetAddressesForDistributionListRestCall(QueryFilterSerializer, TeamFilterSerializer, SmartTagFilterSerializer, distributionListGuid)
            {
                SearchTerm = searchTerm,
                SmartTags = smartTags,
                Query = query,
                Page = page,
                EntriesPerPage = entriesPerPage,
                Fields = fields
            };
            return await RunCallWithResultAsync(call, cancellationToken);
        }

        /// <summary>
        /// Returns all DistributionLists (<see cref="ObjectTypeNames.DistributionList"/>) for a given address or person (<see cref="ObjectTypeNames.Standard"/>) if called with the guid <paramref name="addressGuid"/>.
        /// </summary>
        public async Task<DataObjectList> GetDistributionListsForAddressAsync(GUID addressGuid, string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, Query query = null, int page = 1,
            int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null)
        {
            // This takes the same filter and paging options as the distribution list member query,
            // but starts from the address side.
            return await LoadDistributionListsAsync(searchTerm, query, fields, smartTags, addressGuid, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        /// Returns all DistributionLists (<see cref="ObjectTypeNames.DistributionList"/>).
        /// </summary>
        public async Task<DataObjectList> GetAllDistributionListsAsync(string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null, Query query = null, int page = 1, int entriesPerPage = 100, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null)
        {
            // No guid is given here, so the only restriction comes from the optional filters and
            // the paging.
            return await LoadDistributionListsAsync(searchTerm, query, fields, smartTags, null, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        /// Deletes the address belonging to the given <paramref name="addressGuid"/> from the distribution list <paramref name="distributionListGuid"/>.
        /// </summary>
        public async Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid)
        {
            // Removes exactly one address per call. To remove several, call it repeatedly, since
            // there is no batch variant here.
            await RunCallWithoutResultAsync(new DeleteAddressFromDistributionListRestCall(distributionListGuid, addressGuid));
        }
        #endregion

        #region Editexport

        /// <summary>
        /// Removes the lock from the given document guid (<paramref name="documentGuid" />) without updating its version.
        /// </summary>
        /// <param name="documentGuid">Document guid</param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="Backend.Rest.BackendException" />
        /// <exception cref="Backend.InvalidInputValueBackendException">document was not locked by the current user</exception>
        public async Task DiscardDocumentEdit(
            GUID documentGuid,
            CancellationToken? cancellationToken = null)
        {
            // The document guid goes to the server, which rejects the call when the current user
            // does not hold the lock.
            await RunCallWithoutResultAsync(new DiscardDocumentEditRestCall(documentGuid),
                cancellationToken: cancellationToken);
        }

        #endregion

        /// <inheritdoc />
        /// <exception cref="BackendException"/>
        public async Task<ServerVersionInformation> GetServerVersionInformation(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // Here the cached etag travels to the server as If-None-Match, so the server can
            // decide on it. GetResources instead downloads the list and compares the etag on the
            // client.
            return await RunCallWithResultAsync(new GetServerVersionInformationRestCall(), cancellationToken, cachedEtag);
        }

        /// <summary>
        /// Runs a call to the Rest Backend.
        /// </summary>
        protected async Task<T> RunCallWithResultAsync<T>(RestCall<T> restCall, CancellationToken? cancellationToken = null, string cachedEtag = null)
        {
            // The call yields a result to return. cachedEtag is forwarded unchanged, and null
            // means no If-None-Match condition is sent.
            return await ExecuteCallAsync(restCall, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Runs a call to the Rest Backend without returning a result.
        /// </summary>
        protected async Task RunCallWithoutResultAsync(RestCall restCall, CancellationToken? cancellationToken = null)
        {
            // No result is read from the response. The caller only waits for completion or an
            // exception.
            await ExecuteCallAsync(restCall, null, cancellationToken);
        }

        #region Email

        /// <summary>
        /// Gets the email with the GGUID <paramref name="emailGguid">emailGguid</paramref>.
        /// </summary>
        /// <remarks>
        /// This function gets the email itself as "message/rfc822" content type.
        /// </remarks>
        /// <param name="emailGguid">The email GGUID.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A stream and media type pair representing the email.</returns>
        /// <exception cref="BackendException" />
        public async Task<BinaryResponse> GetEmail(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            // The result is a binary response carrying the whole message, not a parsed object.
            return await RunCallWithResultAsync(new GetEmailRestCall(emailGguid, false), cancellationToken);
        }

        /// <summary>
        /// Gets the body of the email with the GGUID <paramref name="emailGguid">emailGguid</paramref>.
        /// This can be a Stream or a PdfContent.
        /// </summary>
        /// <param name="emailGguid">The email GGUID.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A stream and media type pair representing the email body.</returns>
        /// <exception cref="BackendException" />
        public async Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            // The body comes back as a binary response whose media type tells the caller how to
            // read the content.
            return await RunCallWithResultAsync(new GetEmailRestCall(emailGguid, true), cancellationToken);
        }

        /// <summary>
        /// Gets the email attachment information (the attachments object type is "Files").
        /// </summary>
        /// <param name="guid">The guid of the email object</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A deserialized list (from the server XML content).</returns>
        /// <exception cref="BackendException" />
        public async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null)
        {
            // Returns only information about the attachments. Their content is fetched one at a
            // time through DownloadEmailAttachment.
            return await RunCallWithResultAsync(new GetEmailAttachmentInformationRestCall(guid), cancellationToken);
        }

        /// <summary>
        /// Downloads an email attachment to the <paramref name="outputFile"/>.
        /// </summary>
        /// <param name="guid">The guid of the email object.</param>
        /// <param name="id">The id of the attachment.</param>
        /// <param name="outputFile"></param>
        /// <param name="cancellationToken"></param>
        /// <exception cref="BackendException" />
        public async Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // id selects the attachment within the email given by guid, and the content is written
            // to outputFile.
            await RunCallWithResultAsync(new GetEmailAttachmentRestCall(guid, id, outputFile), cancellationToken);
        }

        #endregion
    }
}
