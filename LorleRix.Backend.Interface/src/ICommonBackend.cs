/*
 * Declares the asynchronous record-level contract that IBackend extends. It covers reading and
 * paging records and views; creating, updating and deleting records; files and images; links;
 * dependent records; and email attachments. Records are addressed by an ObjectTypeName together
 * with a GUID, and every member returns a Task. Paged reads default to page 1 with 100 entries per
 * page, and other optional arguments default to null or false. GetViewList, GetViewContent and the
 * create, update and delete calls take no cancellation token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Http;
using VelreRa.Rest;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Scripting;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Interface
{
    /// <summary>
    /// Record, file, link and view operations that both the online backend and the local store
    /// offer.
    /// </summary>
    public interface ICommonBackend
    {
        /// <summary>
        /// entriesPerPage is a nullable int defaulting to null here, unlike the default of 100 on
        /// the paged reads.
        /// </summary>
        Task<IViewObjectList> GetViewList(
            ObjectTypeName objectTypeName,
            int? entriesPerPage = null);

        /// <summary>
        /// Reads one view, addressed by object type name and view GUID.
        /// </summary>
        Task<DataObjectList> GetViewContent(
            ObjectTypeName objectTypeName,
            GUID gguid,
            string searchTerm = null,
            IEnumerable<string> fields = null,
            int page = 1,
            int entriesPerPage = 100);

        /// <summary>
        /// tagAsRecentlyUsed, includeMaxJournalId and includeIsFavorite all default to false, and
        /// fields defaults to null.
        /// </summary>
        Task<IDataObject> GetDataObject(
            ObjectTypeName objectTypeName,
            GUID gguid,
            bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false,
            bool includeIsFavorite = false,
            IEnumerable<FieldName> fields = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes the same flags as GetDataObject but no field list, so this signature cannot
        /// restrict which fields are read.
        /// </summary>
        Task<IDataObject> ReloadDataObject(
            ObjectTypeName objectTypeName,
            GUID gguid,
            bool tagAsRecentlyUsed = false,
            bool includeMaxJournalId = false,
            bool includeIsFavorite = false,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Returns a single object rather than a list, and takes one LinkQueryDescription and no
        /// token.
        /// </summary>
        Task<IDataObject> GetLinkedDataObject(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            LinkQueryDescription linkQueryDescription);

        Task<DataObjectList> GetDataObjectList(
            ObjectTypeName objectTypeName,
            Query query = null,
            string searchTerm = "",
            int page = 1,
            int entriesPerPage = 100,
            IEnumerable<string> fields = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Create and update return a DataObjectTag and accept tagAsRecentlyUsed, which defaults to
        /// false; DeleteDataObject completes with no value.
        /// </summary>
        Task<DataObjectTag> CreateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false);

        Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed = false);

        Task DeleteDataObject(IDataObject dataObject);

        Task DownloadDocument(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        /// <summary>
        /// UpdateFile has two overloads that take the content either as an ICrossPlatformFile or as
        /// a Stream, with the same etag and extension parameters otherwise.
        /// </summary>
        Task UpdateFile(
            ObjectTypeName objectTypeName,
            GUID gguid,
            string etag,
            ICrossPlatformFile file,
            string fileExtension,
            CancellationToken? cancellationToken = null);

        Task UpdateFile(
            ObjectTypeName objectTypeName,
            GUID gguid,
            string etag,
            Stream fileStream,
            string fileExtension,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// limit is nullable and defaults to null.
        /// </summary>
        Task<IDataObjectList> GetRecentlyUsedDataObjectList(
            ObjectTypeName objectTypeName,
            IEnumerable<string> fields = null,
            Query query = null,
            int? limit = null,
            CancellationToken? cancellationToken = null);

        Task<AutoNumber> GenerateAutoNumber(
            ObjectTypeName sourceObjectTypeName,
            FieldName fieldName,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Unlike IBackend.GetCollectionDossier, this takes an object type name and has no
        /// corporate dossier flag.
        /// </summary>
        Task<DataObjectList> GetDossier(
            ObjectTypeName objectTypeName,
            GUID gguid,
            IEnumerable<ObjectTypeName> objectTypes = null,
            string searchTerm = null,
            int page = 1,
            int entriesPerPage = 100,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// orderByField is required and comes before the paging arguments.
        /// </summary>
        Task<DataObjectList> GetDataObjectsByInterval(
            ObjectTypeName objectTypeName,
            DateTime intervalStartTime,
            DateTime intervalEndTime,
            string orderByField,
            int page = 1,
            int entriesPerPage = 100,
            IEnumerable<string> fields = null,
            TeamFilter teamFilter = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// needsLinkAttributes defaults to false, as do all optional filters to null.
        /// </summary>
        Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
            Query query = null,
            string searchTerm = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<string> fields = null,
            bool needsLinkAttributes = false,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// This overload differs from the one above only in taking a read-only collection of source
        /// GUIDs instead of one.
        /// </summary>
        Task<IDataObjectList> GetLinkedDataObjects(
            ObjectTypeName sourceObjectTypeName,
            IReadOnlyCollection<GUID> sourceGuids,
            ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null,
            Query query = null,
            string searchTerm = null,
            int page = 1,
            int entriesPerPage = 100,
            IReadOnlyCollection<string> fields = null,
            bool needsLinkAttributes = false,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// maxWidth and maxHeight are nullable and default to null.
        /// </summary>
        Task DownloadDataObjectImage(
            ObjectTypeName objectTypeName,
            GUID guid,
            ICrossPlatformFile outputFile,
            int? maxWidth = null,
            int? maxHeight = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Links to create and links to delete are passed together in one call as two read-only
        /// collections.
        /// </summary>
        Task SaveLinks(
            IReadOnlyCollection<LinkObject> linksToCreate,
            IReadOnlyCollection<LinkObject> linksToDelete,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Dependent records are read and saved under a parent given by type name and GUID; saving
        /// also requires the parent's ETag.
        /// </summary>
        Task<IDataObjectList> GetDependentDataObjects(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            ObjectTypeName dependentDataObjectTypeName,
            CancellationToken? cancellationToken = null);

        Task SaveDependentDataObjects(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            string parentETag,
            ObjectTypeName dependentDataObjectTypeName,
            IDataObjectList dependentObjects,
            CancellationToken? cancellationToken = null);

        Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null);

        /// <summary>
        /// An attachment is addressed by the record GUID plus a string id.
        /// </summary>
        Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes the positions, the new decimal value, the changed field and an address GUID, and
        /// returns a DataObjectList.
        /// </summary>
        Task<DataObjectList> RecalculateOpportunityPositions(
            IDataObjectList opportunityPositions,
            decimal newValue,
            FieldName changedField,
            GUID addressGuid,
            CancellationToken? cancellationToken = null);
    }
}
