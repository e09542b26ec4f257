/*
 * Declares asynchronous record operations: creating, reading, updating and deleting data objects,
 * paged and filtered listing, file, document, e-mail and image transfers, smart tags, links and
 * link hierarchies, dependent records, views, dossiers, products and calendar durations. Every
 * method returns a Task, and most take an optional nullable cancellation token. Many defaults live
 * in this interface, and C# takes a default from the declaration a call is compiled against. A
 * call through ICommonBackend therefore uses these values even if an implementation declares
 * different ones.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend
{
    /// <summary>
    /// Defines operations common to <see cref="IOnlineBackend">online</see> and <see cref="IOfflineBackend">offline</see> backends.
    /// </summary>
    public interface ICommonBackend
    {
        Task CheckLogin(CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns a DataObjectTag, the same type that UpdateDataObject and
        /// UpdateDependentDataObject return, so a create result and an update result can be handled
        /// alike.
        /// </summary>
        Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false);

        /// <summary>
        /// Only the type name and GUID are required; an otherwise bare call passes false for the
        /// three flags and null for fields, cachedEtag and the token.
        /// </summary>
        Task<IDataObject> GetDataObject(
            ObjectTypeName objectTypeName,
            GUID gguid,
            bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false,
            bool includeIsFavorite = false,
            IReadOnlyCollection<FieldName> fields = null,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes the same identifiers and flags as GetDataObject but has no field list or cached
        /// ETag parameter, so a reload cannot narrow the fields returned.
        /// </summary>
        Task<IDataObject> ReloadDataObject(
            ObjectTypeName objectTypeName,
            GUID gguid,
            bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false,
            bool includeIsFavorite = false,
            CancellationToken? cancellationToken = null);

        Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false);

        /// <summary>
        /// Names the parent by its type and GUID, separate from the dependent object. Unlike
        /// UpdateDataObject, it has no tagAsRecentlyUsed flag and no token.
        /// </summary>
        Task<DataObjectTag> UpdateDependentDataObject(
            ObjectTypeName parentObjectTypeName,
            GUID parentGguid,
            IDataObject dataObject);

        Task DeleteDataObject(IDataObject dataObject);

        Task MarkDataObjectAsRecentlyUsed(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The etag and fileExtension are required here; only the token is optional.
        /// </summary>
        Task UpdateFile(
            ObjectTypeName objectTypeName,
            GUID gguid,
            string etag,
            ICrossPlatformFile file,
            string fileExtension,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Orders by a plain string rather than a FieldName and caps results with limit, which
        /// defaults to 100, instead of using page and entriesPerPage.
        /// </summary>
        Task<DataObjectList> GetDataObjectsByInterval(
            ObjectTypeName objectTypeName,
            DateTime intervalStartTime,
            DateTime intervalEndTime,
            string orderByField,
            int limit = 100,
            IReadOnlyCollection<FieldName> fields = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// With only the type name given, this binds query and smartTags to null, searchTerm to an
        /// empty string, page to 1, entriesPerPage to 100, and both record flags to false.
        /// </summary>
        Task<DataObjectList> GetDataObjectList(
            ObjectTypeName objectTypeName,
            Query query = null,
            string searchTerm = "",
            IReadOnlyCollection<SmartTag> smartTags = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<FieldName> fields = null,
            bool excludePrivateForeignRecords = false,
            bool includeUncommittedRecords = false,
            CancellationToken? cancellationToken = null);

        Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null);

        Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null);

        Task DownloadEmailAttachment(GUID guid, String id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        /// <summary>
        /// maxWidth and maxHeight are independent nullable bounds; either or both can be left null.
        /// </summary>
        Task DownloadDataObjectImage(
            ObjectTypeName objectTypeName,
            GUID guid,
            ICrossPlatformFile outputFile,
            int? maxWidth = null,
            int? maxHeight = null,
            CancellationToken? cancellationToken = null);

        Task<SmartTagList> GetDataObjectSmartTags(
            ObjectTypeName objectTypeName,
            GUID gguid,
            SmartTagType? type = null,
            string source = null,
            string cachedEtag = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Tags to add and tags to remove are passed as two separate string collections in one
        /// call.
        /// </summary>
        Task SaveDataObjectSmartUserTags(
            ObjectTypeName objectTypeName,
            GUID gguid,
            IReadOnlyCollection<string> addedTags,
            IReadOnlyCollection<string> removedTags,
            CancellationToken? cancellationToken = null);

        Task<LinkObjectList> GetLinks(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            LinkQueryDescription linkQueryDescription,
            CancellationToken? cancellationToken = null);

        Task SaveLinks(
            IReadOnlyCollection<LinkObject> linksToCreate,
            IReadOnlyCollection<LinkObject> linksToDelete,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns a single object and requires exactly one LinkQueryDescription. The
        /// GetLinkedDataObjects overloads return a list and take an optional collection of
        /// descriptions.
        /// </summary>
        Task<IDataObject> GetLinkedDataObject(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            LinkQueryDescription linkQueryDescription,
            bool considerUncommittedRecords = false,
            IReadOnlyCollection<FieldName> fields = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// This overload and the next differ only in their second parameter, one GUID versus a
        /// collection, so the static type of that argument picks the overload. searchTerm defaults
        /// to null here but to an empty string in GetDataObjectList and GetAvailableProducts.
        /// </summary>
        Task<IDataObjectList> GetLinkedDataObjects(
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
            CancellationToken? cancellationToken = null);

        Task<IDataObjectList> GetLinkedDataObjects(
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
            CancellationToken? cancellationToken = null);

        Task<HierarchicalLinkParentList> GetLinkHierarchy(
            ObjectTypeName objectTypeName,
            GUID guid,
            string linkHierarchyId,
            CancellationToken? cancellationToken = null);

        Task<IDataObjectList> GetDependentDataObjects(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            ObjectTypeName dependentDataObjectTypeName,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// limit is nullable with a null default, unlike the fixed 100 that
        /// GetDataObjectsByInterval uses.
        /// </summary>
        Task<IDataObjectList> GetRecentlyUsedDataObjectList(
            ObjectTypeName objectTypeName,
            IReadOnlyCollection<FieldName> fields = null,
            Query query = null,
            int? limit = null,
            CancellationToken? cancellationToken = null);

        Task<AutoNumber> GenerateAutoNumber(ObjectTypeName sourceObjectTypeName, FieldName fieldName, CancellationToken? cancellationToken = null);

        Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid, CancellationToken? cancellationToken = null);

        Task<DataObjectList> GetDossier(
            ObjectTypeName objectTypeName,
            GUID gguid,
            IEnumerable<ObjectTypeName> objectTypes = null,
            string searchTerm = null,
            IEnumerable<IQueryOrdering> orderBy = null,
            int page = 1,
            int entriesPerPage = 100,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// One of the few members without a cancellation token; entriesPerPage defaults to null
        /// rather than 100.
        /// </summary>
        Task<IViewObjectList> GetViewList(
            ObjectTypeName objectTypeName,
            int? entriesPerPage = null);

        Task<IViewObject> GetViewObject(
            ObjectTypeName objectTypeName,
            GUID gguid,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Pages like GetDataObjectList, with page 1 and 100 entries by default, and adds an
        /// includeDeactivatedContacts flag that defaults to false.
        /// </summary>
        Task<DataObjectList> GetViewContent(
            ObjectTypeName objectTypeName,
            GUID gguid,
            string searchTerm = null,
            IReadOnlyCollection<SmartTag> smartTags = null,
            IReadOnlyCollection<FieldName> fields = null,
            IEnumerable<IQueryOrdering> orderBy = null,
            int page = 1,
            int entriesPerPage = 100,
            bool includeDeactivatedContacts = false,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Saves a whole IDataObjectList of dependents under one parent, passing the parent's ETag
        /// alongside its type and GUID.
        /// </summary>
        Task SaveDependentDataObjects(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            string parentETag,
            ObjectTypeName dependentDataObjectTypeName,
            IDataObjectList dependentObjects,
            CancellationToken? cancellationToken = null);

        Task<IDataObjectList> GetAvailableProducts(
            string searchTerm = "",
            Query query = null,
            int page = 1,
            int entriesPerPage = 100,
            CancellationToken? cancellationToken = null);

        Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = null);
    }
}
