/*
 * Wraps user, view, survey, map, synchronization and content-package endpoints as async methods
 * that each build a rest call object and hand it to RunCallWithResultAsync together with an
 * optional cancellation token and cached ETag. Several methods first consult ServerFeatureSet and
 * either throw NotSupportedOnBackendException when the server lacks an endpoint or quietly drop a
 * request option the server cannot honor. Paged list loading picks one of two helpers by comparing
 * the requested page size with a limit of 100.
 */
using System.Threading;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;
using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Synchronization;
using LorleRix.Backend.Rest.Calls.Crafty.ContentPackages;
using VelreRa.Extensions;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
	{
		public async Task<DataObjectList> GetSuggestedRecordsAsync(string module, CancellationToken? cancellationToken)
		{
			return await RunCallWithResultAsync<SuggestedDataObjectList>(new GetSuggestedRecordsRestCall(module), cancellationToken, null);
		}

		public async Task<IDataObjectList> GetSurveyTemplatesAsync(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken)
		{
			return await RunCallWithResultAsync<DataObjectList>(new GetSurveyTemplatesRestCall(objectTypeName, guid), cancellationToken, null);
		}

		public async Task<CurrentUserObject> GetCurrentUserAsync(CancellationToken? cancellationToken, string cachedEtag)
		{
			// Licensed modules are only requested when the server advertises
			// LicensedModulesInUserSelf, so servers without that feature receive the request
			// without the option.
			var restCall = new UserSelfRestCall
			{
				IncludeLicensedModules = ServerFeatureSet.LicensedModulesInUserSelf.IsAvailable
			};
			// Unlike the suggested-records, survey and view-content calls, which pass null, this
			// forwards the caller's cached ETag along with the call.
			return await RunCallWithResultAsync<CurrentUserObject>(restCall, cancellationToken, cachedEtag);
		}

		public async Task<PermissionOwnerList<UserObject>> GetUsersWithForeignEditPermissionsAsync(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, CancellationToken? cancellationToken, string cachedEtag)
		{
			var restCall = new GetUsersWithForeignEditPermissionsRestCall();
			// Every requested object type is copied into the call's
			// GrantedForeignEditPermissionTypes; an empty sequence adds nothing to that list.
			restCall.GrantedForeignEditPermissionTypes.AddRange(foreignEditPermissionsForObjectType);
			return await RunCallWithResultAsync<PermissionOwnerList<UserObject>>(restCall, cancellationToken, cachedEtag);
		}

		public async Task<PermissionOwnerList<UserObject>> GetUsersAsync(CancellationToken? cancellationToken, string cachedEtag)
		{
			return await RunCallWithResultAsync<PermissionOwnerList<UserObject>>(new GetUsersRestCall(), cancellationToken, cachedEtag);
		}

		public async Task<DataObjectList> GetViewContentAsync(ObjectTypeName objectTypeName, GUID gguid, string searchTerm, IReadOnlyCollection<FieldName> fields, int page, int entriesPerPage, IEnumerable<IQueryOrdering> orderBy, bool includeDeactivatedContacts, IReadOnlyCollection<SmartTag> smartTags, CancellationToken? cancellationToken)
		{
			// IncludeDeactivatedContacts ends up true only when the caller asks for it and the
			// server supports it on list endpoints; otherwise it is sent as false without any
			// error.
			var restCall = new GetViewContentRestCall(SmartTagFilterSerializer, (string)objectTypeName, (string)gguid)
			{
				SearchTerm = searchTerm,
				Fields = fields,
				Page = page,
				EntriesPerPage = entriesPerPage,
				OrderBy = orderBy,
				IncludeDeactivatedContacts = includeDeactivatedContacts && ServerFeatureSet.ListEndpointsSupportIncludingDeactivatedContacts.IsAvailable,
				SmartTags = smartTags
			};
			return await RunCallWithResultAsync<DataObjectList>(restCall, cancellationToken, null);
		}

		public async Task<IViewObjectList> GetViewListAsync(ObjectTypeName objectTypeName)
		{
			// No cancellation token or cached ETag is passed, so this request cannot be cancelled
			// by the caller.
			return await RunCallWithResultAsync<IViewObjectList>(new GetViewListRestCall(objectTypeName, null, null), null, null);
		}

		public async Task<StreamWithETag> GetCraftyWidgetContentPackageAsync(string appId, string widgetId, CancellationToken? cancellationToken, string cachedEtag)
		{
			// The feature check runs before any request is built, so an unsupported server causes
			// NotSupportedOnBackendException without a network call.
			if (!ServerFeatureSet.CraftyContentPackageEndpoints.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}
			return await RunCallWithResultAsync<StreamWithETag>(new GetCraftyWidgetContentPackageRestCall(appId, widgetId), cancellationToken, cachedEtag);
		}

		public async Task<GuessedGenderAndSalutation> GuessGenderAndSalutationAsync(string name, string christianName, string preferredLanguage, string gender, string namePrefix)
		{
			// Same guard as for content packages: the guess endpoint is never called on servers
			// that do not advertise it.
			if (!ServerFeatureSet.GuessGenderAndSalutationEndpoint.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}
			return await RunCallWithResultAsync<GuessedGenderAndSalutation>(new GuessGenderAndSalutationRestCall(name, christianName, preferredLanguage, gender, namePrefix), null, null);
		}

		public async Task<MapViewSession> InitializeMapViewSessionAsync(MapViewSessionParameters mapViewSessionParameters)
		{
			return await RunCallWithResultAsync<MapViewSession>(new InitializeMapViewSessionRestCall(mapViewSessionParameters), null, null);
		}

		public async Task<ISyncConfiguration> InitializeSynchronizationAsync(ISyncId syncId, SyncType type, CancellationToken? cancellationToken)
		{
			var restCall = new InitializeSynchronizationRestCall(syncId, type);
			// The result is requested as the concrete SyncConfiguration and returned through the
			// ISyncConfiguration interface.
			return await RunCallWithResultAsync<SyncConfiguration>(restCall, cancellationToken, null);
		}

		/// <summary>
		/// Routes a paged request by entriesPerPage: for example 100 goes to the helper for pages
		/// of 100 or fewer, while 101 goes to the helper for larger pages; zero or negative sizes
		/// also take the first path because the comparison is only &lt;= 100.
		/// </summary>
		private async Task<DataObjectList> GetPagedDataObjectListAsync(PagedDataObjectListRestCallFactory restCallFactory, int page, int entriesPerPage, CancellationToken? cancellationToken)
		{
			// The size limit at which requests switch to the helper for pages larger than 100.
			const int backendMaximum = 100;

			if (entriesPerPage <= backendMaximum)
			{
				return await PagedDataObjectListRestCallFactoryForPagesSmallerEquals100(restCallFactory, page, entriesPerPage, cancellationToken);
			}
			else
			{
				return await PagedDataObjectListRestCallFactoryForPagesGreaterThan100(restCallFactory, page, entriesPerPage, cancellationToken);
			}
			
		}
	}
}
