/*
 * Forwards the IBackend, ICommonBackend and IMetadataBackend calls for server properties, users,
 * groups and resources, address images, queries, journals, smart tags, icons, script bundles and
 * app settings to the CombinedBackend member. Every argument is passed through unchanged,
 * including the cached ETag and the nullable cancellation token. No member here adds caching,
 * validation or state, so results and exceptions are whatever CombinedBackend produces. Some
 * members await the inner call and others return its task directly, and the user, group and
 * resource lookups first cast CombinedBackend to IMetadataBackend.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
	{
		/// <summary>
		/// Because this method awaits the inner call, any exception from it, including a null
		/// CombinedBackend, reaches the caller as a faulted task rather than as a synchronous
		/// throw.
		/// </summary>
		public async Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, string cachedEtag = null, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await CombinedBackend.LoadServerProperties(propertyGroups, cachedEtag, cancellationToken);
		}

		public Task<PermissionOwnerList<UserObject>> GetUsers(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			// The cast dispatches through the IMetadataBackend interface. If CombinedBackend
			// implements these members explicitly, or has same-named members of its own, the
			// interface implementation is the one invoked.
			return ((IMetadataBackend)CombinedBackend).GetUsers(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
		}

		public Task<PermissionOwnerList<GroupObject>> GetGroups(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return ((IMetadataBackend)CombinedBackend).GetGroups(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// This overload takes no object-type filter but goes through the same interface cast as
		/// the filtered one above, so both reach the same implementation.
		/// </summary>
		public Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return ((IMetadataBackend)CombinedBackend).GetUsers(cachedEtag, cancellationToken);
		}

		public Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return ((IMetadataBackend)CombinedBackend).GetGroups(cachedEtag, cancellationToken);
		}

		public Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return ((IMetadataBackend)CombinedBackend).GetResources(cachedEtag, cancellationToken);
		}

		public Task<PermissionOwnerList<ResourceObject>> GetResources(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType,
			string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return ((IMetadataBackend)CombinedBackend).GetResources(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// The stream provider is handed on as is; this method neither reads nor disposes it. Any
		/// stream handling is left to CombinedBackend.
		/// </summary>
		public async Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType, string eTagOfAddressRecord, CancellationToken? cancellationToken = null)
		{
			await CombinedBackend.UploadAddressImage(guid, streamProvider, mimeType, eTagOfAddressRecord, cancellationToken);
		}

		/// <summary>
		/// Returning the inner task without await means an exception raised synchronously by the
		/// inner call, or by a null CombinedBackend, is thrown straight out of this call before the
		/// caller can await.
		/// </summary>
		public Task DeleteAddressImage(GUID guid, CancellationToken? cancellationToken = null)
		{
			return CombinedBackend.DeleteAddressImage(guid, cancellationToken);
		}

		public async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId,
			CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await CombinedBackend.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
		}

		/// <summary>
		/// Optional-parameter defaults are bound by the caller's static type at compile time. A
		/// call through this class gets page 1 and 100 entries, while a call through an interface
		/// reference gets whatever defaults that interface declares.
		/// </summary>
		public Task<IDataObjectList> Query(string query, int page = 1, int entriesPerPage = 100, bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return CombinedBackend.Query(query, page, entriesPerPage, excludePrivateForeignRecords, cancellationToken);
		}

		public Task<DataObjectTag> ConvertDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return CombinedBackend.ConvertDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, cancellationToken);
		}

		/// <summary>
		/// The null defaults for searchTerm, fields, teamFilter and orderBy are forwarded as null,
		/// so how an absent filter is treated is decided entirely by CombinedBackend.
		/// </summary>
		public Task<IDataObjectList> GetServiceAgreementsForTicket(GUID customerGuid, GUID submitterGuid, string searchTerm = null,
			IReadOnlyCollection<FieldName> fields = null, TeamFilter teamFilter = null,
			IEnumerable<IQueryOrdering> orderBy = null, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return CombinedBackend.GetServiceAgreementsForTicket(customerGuid, submitterGuid, searchTerm, fields, teamFilter, orderBy, page, entriesPerPage, cancellationToken);
		}

		public async Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.UvzCompanyNameSearch(companyNameQuery, cancellationToken);
		}

		public async Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetUvzCompanyInfo(ebidNumber, cancellationToken);
		}

		/// <summary>
		/// Unlike its neighbours, this method gives cancellationToken no default, so callers must
		/// supply one explicitly, although null is still accepted and forwarded.
		/// </summary>
		public async Task<IDataObject> DuplicateDataObject(ObjectTypeName objectTypeName, GUID guid, bool copyLinks, bool copyPermissions, CancellationToken? cancellationToken)
		{
			return await CombinedBackend.DuplicateDataObject(objectTypeName, guid, copyLinks, copyPermissions, cancellationToken);
		}

		public async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetCalendarDuration(startDate, endDate, cancellationToken);
		}

		public async Task SetEventRegistrationState(GUID registrationGuid, string registrationState, CancellationToken? cancellationToken = null)
		{
			await CombinedBackend.SetEventRegistrationState(registrationGuid, registrationState, cancellationToken);
		}

		public async Task<string> FormatPhoneNumber(string phoneNumber, string countryCode, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.FormatPhoneNumber(phoneNumber, countryCode, cancellationToken);
		}

		/// <summary>
		/// Paging defaults here match Query, page 1 with 100 entries, and are passed on unchanged.
		/// </summary>
		public async Task<LorleRix.DomainEntity.Journal.JournalEntries> GetDataObjectJournal(ObjectTypeName objectTypeName, GUID guid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetDataObjectJournal(objectTypeName, guid, page, entriesPerPage, cancellationToken);
		}

		public async Task<UserTagList> GetAllUserTags(string cachedEtag = null, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await CombinedBackend.GetAllUserTags(cachedEtag, cancellationToken);
		}

		public async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type = null, string source = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// The added and removed tag collections are sent together in a single forwarded call. This
		/// method does not check them for overlap, duplicates or emptiness.
		/// </summary>
		public async Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags, CancellationToken? cancellationToken = null)
		{
			await CombinedBackend.SaveDataObjectSmartUserTags(objectTypeName, gguid, addedTags, removedTags, cancellationToken);
		}

		/// <summary>
		/// Here page and entriesPerPage are nullable and default to null, not 1 and 100 as in
		/// Query. Omitting them forwards null and leaves the paging choice to CombinedBackend.
		/// </summary>
		public async Task<SmartTagList> SearchSmartTags(
			SmartTagType? type = null,
			string value = null,
			string source = null,
			string category = null,
			string any = null,
			int? page = null,
			int? entriesPerPage = null,
			bool includeDeactivated = false,
			bool includeStatusFields = false,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.SearchSmartTags(type, value, source, category, any, page, entriesPerPage, includeDeactivated, includeStatusFields, cancellationToken);
		}

		public async Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetSmartTagIcon(iconId, cachedEtag, cancellationToken);
		}

		public async Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetCraftyIcon(iconReference, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// The width, height and subType values are forwarded without range or null checks, so a
		/// zero or negative size reaches CombinedBackend as given.
		/// </summary>
		public async Task<StreamWithETag> GetObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height, string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetObjectTypeIcon(iconType, objectTypeName, subType, width, height, cachedEtag, cancellationToken);
		}

		public async Task<StreamWithETag> GetFileTypeIcon(string fileType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetFileTypeIcon(fileType, width, height, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// iconReferences is not enumerated here. A lazily built sequence is evaluated only when,
		/// and as often as, CombinedBackend enumerates it.
		/// </summary>
		public async Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetCraftyIconPackage(iconReferences, cancellationToken);
		}

		/// <summary>
		/// Both the bundle reference and its hash are forwarded together with the cached ETag.
		/// Which of them decides freshness is determined by CombinedBackend.
		/// </summary>
		public async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash,
			string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetCraftyScriptBundle(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
		}

		public async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
		}

		/// <summary>
		/// Only appId identifies the settings here; no scope argument is passed, unlike
		/// GetCraftyAppSettings below.
		/// </summary>
		public async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);
		}

		public async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope, string cachedEtag = null,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetCraftyAppSettings(appId, scope, cachedEtag, cancellationToken);
		}

		/// <summary>
		/// The whole values object is forwarded for the given scope. Whether absent properties are
		/// cleared or kept is left to CombinedBackend.
		/// </summary>
		public async Task SetCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values,
			CancellationToken? cancellationToken = null)
		{
			await CombinedBackend.SetCraftyAppSettings(appId, scope, values, cancellationToken);
		}

		/// <summary>
		/// propertiesToRemove defaults to null and is forwarded as null when omitted, next to the
		/// values to merge for the same app and scope.
		/// </summary>
		public async Task ExtendCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values,
			IReadOnlyCollection<string> propertiesToRemove = null, CancellationToken? cancellationToken = null)
		{
			await CombinedBackend.ExtendCraftyAppSettings(appId, scope, values, propertiesToRemove, cancellationToken);
		}
	}
}
