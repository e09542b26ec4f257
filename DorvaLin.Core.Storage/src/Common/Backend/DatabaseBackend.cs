/*
 * Serves the shared and local backend interfaces from the local database. Most methods first call
 * CheckOfflineStatus and then hand the request to one of three handlers: view objects, data
 * objects or link hierarchy. GetDataObjects is a two-step path: the view handler picks the record
 * GUIDs, and the data object handler loads them. GetDataObjects and GetEmailAsBinaryResponse make
 * no CheckOfflineStatus call of their own.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;


namespace DorvaLin.Core.Storage.Common.Backend
{

    /// <summary>
	/// Common backend operating on the local database
	/// </summary>
	public partial class DatabaseBackend : ILocalBackend, ICommonBackend
	{

        /// <summary>
        /// Resolves which records belong to the view for this type and GUID, filtered by the search
        /// term, then loads those records as a list.
        /// </summary>
        public async Task<DataObjectList> GetDataObjects(ObjectTypeName objectTypeName, GUID guid, string searchTerm, int page, int entriesPerPage)
		{
		    IEnumerable<GUID> recordGuids;
		    // The sentinel selects the unpaged overload, so page is ignored and every matching
		    // GUID is returned.
		    if (entriesPerPage == BackendConstants.EntriesPerPageReturnAllEntries)
		        recordGuids = await this._viewObjectDatabaseHandler.GetRecordGuidsInView(objectTypeName, guid, searchTerm);
		    else
		        recordGuids = await this._viewObjectDatabaseHandler.GetRecordGuidsInView(objectTypeName, guid, page, entriesPerPage, searchTerm);
            return await this._dataObjectDatabaseHandler.GetDataObjectList(objectTypeName, recordGuids);

		}

	    /// <summary>
	    /// The optional cancellation token is passed through to the handler unchanged, and may be
	    /// null.
	    /// </summary>
	    public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName,System.Threading.CancellationToken? cancellationToken=null)
		{
			this.CheckOfflineStatus();
		    return await this._dataObjectDatabaseHandler.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
		}

		/// <summary>
		/// Filtering by object types, search, ordering and paging are all left to the data object
		/// handler.
		/// </summary>
		public async Task<DataObjectList> GetDossier(ObjectTypeName objectTypeName, GUID gguid, IEnumerable<ObjectTypeName> objectTypes, string searchTerm, IEnumerable<IQueryOrdering> orderBy, int page,
			int entriesPerPage)
		{
			this.CheckOfflineStatus();
			return await this._dataObjectDatabaseHandler.GetDossier(objectTypeName, gguid, objectTypes, searchTerm, orderBy, page, entriesPerPage);
		}



		/// <summary>
		/// The object type is fixed to EMail, so the GUID must identify an email record.
		/// </summary>
		public async Task<LorleRix.DomainEntity.DataObjectFileInfoList> GetFileInfoListForEmail(GUID guid)
		{
		    this.CheckOfflineStatus();

			return await this._dataObjectDatabaseHandler.GetFileInfoList(ObjectTypeNames.EMail, guid);
		}
        
        /// <summary>
        /// Reads the stored file named "BODY" of the email through the offline file path.
        /// </summary>
        public async Task<BinaryResponse> GetEmailAsBinaryResponse(GUID emailGguid)
        {
            var binaryResponse =
                await this.OpenOfflineFileAsync(ObjectTypeNames.EMail, emailGguid, "BODY");

            // Replaces any content type from the file lookup with message/rfc822, so callers
            // receive the body as a complete email message.
            binaryResponse.ContentType = new VelreRa.Storage.ContentType("message/rfc822", null);

			return binaryResponse;
		}

		public async Task<DataObjectList> GetFavorites(ObjectTypeName objectTypeName, Query query)
		{
			this.CheckOfflineStatus();

		    return await this._dataObjectDatabaseHandler.GetFavorites(objectTypeName, query);
		}

		/// <summary>
		/// Returns the favorite state per data object GUID; GetStateOfViewFavorites below answers
		/// the same question for views.
		/// </summary>
		public async Task<IDictionary<GUID, FavorizationState>> GetStateOfDataObjectFavorites(ObjectTypeName objectTypeName)
		{
			this.CheckOfflineStatus();

			return await this._dataObjectDatabaseHandler.GetStateOfDataObjectFavorites(objectTypeName);
		}

		public async Task<IDictionary<GUID, FavorizationState>> GetStateOfViewFavorites(ObjectTypeName objectTypeName)
		{
			this.CheckOfflineStatus();

			return await this._viewObjectDatabaseHandler.GetStateOfViewFavorites(objectTypeName);
		}





		public async Task<HierarchicalLinkParentList> LoadLinkHierarchy(ObjectTypeName objectTypeName, GUID guid)
		{
			this.CheckOfflineStatus();
			return await this._linkHierarchyDatabaseHandler.LoadLinkHierarchyAsync(objectTypeName, guid);
		}



        /// <summary>
        /// Wraps the single description in an array, passes no query and asks for no link
        /// attributes.
        /// </summary>
        public async Task<IDataObject> QueryLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            LinkQueryDescription linkQueryDescription, bool considerUncommittedRecords = false)
        {
            this.CheckOfflineStatus();

            var linkedObjectList =
                await this._dataObjectDatabaseHandler.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, new[] { linkQueryDescription }, null, considerUncommittedRecords, false);

            // Returns null when nothing is linked; when several objects match, only the first is
            // returned.
            return linkedObjectList.Objects.FirstOrDefault();
		}
        
        public async Task<IDataObjectList> QueryLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, bool includeUncommittedRecords, bool needsLinkAttributes, IReadOnlyCollection<SmartTag> smartTags)
        {
            this.CheckOfflineStatus();

            // A null or empty smart tag collection passes; any smart tag aborts the call, because
            // the local query cannot apply these filters.
            if (smartTags != null && smartTags.Any())
            {
                throw new OfflineNotSupportedException("SmartTag filters are not supported offline.");
            }

            return await this._dataObjectDatabaseHandler.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid,
                        targetObjectTypeName, linkQueryDescriptions, query, includeUncommittedRecords, needsLinkAttributes);
        }


	}
}
