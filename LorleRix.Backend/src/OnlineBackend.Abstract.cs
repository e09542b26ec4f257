/*
 * Exposes query and lookup operations of the online backend as async methods that each build a
 * REST call object, fill it from the arguments and the shared serializers or factories, and pass
 * it to RunCallWithResultAsync with the optional cancellation token and, where accepted, a cached
 * ETag. ServerFeatureSet is read before several calls are built. Depending on the method, a
 * missing server feature makes it throw NotSupportedOnBackendException, switches a call option, or
 * chooses between two endpoints. The four aggregation overloads differ only in whether groups come
 * from one field or from a filter collection, and in whether link arguments are supplied.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Net.Http;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Files;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Tagging;
using System.Threading;
using System.Threading.Tasks;
using System;
using LorleRix.DomainEntity.Resources;
using LorleRix.Backend.Rest.Calls.Crafty.ContentPackages;
using MimeKit;
using System.Linq;
using LorleRix.Backend.Rest.Calls.Crafty;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase
	{
		public async Task<AddressFieldRelationList> GetAddressFieldRelations(CancellationToken? cancellationToken = null, string cachedEtag = null)
		{
			// The call takes no parameters of its own; only the caller's cached ETag and
			// cancellation token go along with it.
			return await RunCallWithResultAsync(new GetAddressFieldRelationsRestCall(), cancellationToken, cachedEtag);
		}

		public async Task<DataObjectList> GetAddressesForDistributionList
		(GUID distributionListGuid, string searchTerm, [CanBeNull] Query query, int page, int entriesPerPage,
			IReadOnlyCollection<FieldName> fields, IReadOnlyCollection<SmartTag> smartTags, CancellationToken? cancellationToken = null)
		{
			// The distribution list GUID is fixed at construction, while search, paging, field
			// selection and smart tags are set afterwards; the query may be null, as the CanBeNull
			// annotation allows.
			var call = new GetAddressesForDistributionListRestCall(QueryFilterSerializer, TeamFilterSerializer, SmartTagFilterSerializer, distributionListGuid)
			{
				SearchTerm = searchTerm,
				Query = query,
				Page = page,
				EntriesPerPage = entriesPerPage,
				Fields = fields,
				SmartTags = smartTags
			};
			return await RunCallWithResultAsync(call, cancellationToken);
		}

		public async Task<GroupedValueList> GetAggregated(
			ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, [CanBeNull] Query query, bool excludePrivateForeignRecords = false,
			CancellationToken? cancellationToken = null)
		{
			// The last three constructor arguments (linked type, linked GUID, link descriptions)
			// are null here. Decimal casting is done on the client only when the server does not
			// cast aggregation values itself. Private foreign records are excluded only when the
			// caller asks and the server supports it, so passing true to a server without that
			// feature sets the option to false rather than throwing.
			var call = new GetAggregatedDataObjectsRestCall(
				SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query,
				null, null, null)
			{
				CastAggregationValueToDecimalManually = !ServerFeatureSet.AggregationCastsValuesToDecimal.IsAvailable,
				ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
			};
			return await RunCallWithResultAsync(call, cancellationToken);
		}

		public async Task<GroupedValueList> GetAggregated(
			ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, [CanBeNull] Query query,
			bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
		{
			// Same option rules as the field-grouped overload, but the filter collection takes the
			// place of a group-by field and the link arguments are again null.
			var call = new GetAggregatedDataObjectsRestCall(
				SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupFilters, query, null,
				null, null)
			{
				CastAggregationValueToDecimalManually = !ServerFeatureSet.AggregationCastsValuesToDecimal.IsAvailable,
				ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
			};
			return await RunCallWithResultAsync(call, cancellationToken);
		}

		public async Task<GroupedValueList> GetAggregated(
			ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, [CanBeNull] Query query, ObjectTypeName linkedToType, GUID linkedToGguid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
			bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
		{
			// The link arguments are passed through unchanged, and both option flags follow the
			// same feature checks as the overloads without links.
			var call = new GetAggregatedDataObjectsRestCall(
				SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query, linkedToType, linkedToGguid, linkQueryDescriptions)
			{
				CastAggregationValueToDecimalManually = !ServerFeatureSet.AggregationCastsValuesToDecimal.IsAvailable,
				ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
			};
			return await RunCallWithResultAsync(call, cancellationToken);
		}

		public async Task<GroupedValueList> GetAggregated(
			ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, [CanBeNull] Query query, ObjectTypeName linkedToType,
			GUID linkedToGguid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
		{
			// The most general overload: filter-based grouping combined with link arguments.
			var call = new GetAggregatedDataObjectsRestCall(
				SqlQueryBuilderFactory, objectTypeName, aggregationFieldName, aggregation, groupFilters, query, linkedToType,
				linkedToGguid, linkQueryDescriptions)
			{
				CastAggregationValueToDecimalManually = !ServerFeatureSet.AggregationCastsValuesToDecimal.IsAvailable,
				ExcludePrivateForeignRecords = excludePrivateForeignRecords && ServerFeatureSet.ExcludePrivateForeignRecordsInQuery.IsAvailable
			};
			return await RunCallWithResultAsync(call, cancellationToken);
		}

		public async Task<DataObjectList> GetDistributionLists(string searchTerm, [CanBeNull] Query query,
			int page, int entriesPerPage, IReadOnlyCollection<FieldName> fields, IReadOnlyCollection<SmartTag> smartTags, CancellationToken? cancellationToken = null)
		{
			// Unlike the search-only overload, this one also sets the query, page, page size,
			// field selection and smart tags on the call.
			var call = new GetDistributionListsRestCall(QueryFilterSerializer, TeamFilterSerializer, SmartTagFilterSerializer)
			{
				SearchTerm = searchTerm,
				Query = query,
				Page = page,
				EntriesPerPage = entriesPerPage,
				Fields = fields,
				SmartTags = smartTags
			};
			return await RunCallWithResultAsync(call, cancellationToken);
		}

		public async Task<UserTagList> GetUserTags(CancellationToken? cancellationToken = null, string cachedEtag = null)
		{
			// Smart tags are checked first, so on a server offering both endpoints the smart-tag
			// search is used and the attached-tags call is never made.
			if (ServerFeatureSet.SmartTags.IsAvailable)
			{
				var smartTagList = await RunCallWithResultAsync(
					new SearchSmartTagsRestCall
					{
						Type = SmartTagType.User
					}, cancellationToken, cachedEtag);
				// The search result may be null; smartTagValues is then null too, and an empty
				// UserTagList with a null ETag is returned. Otherwise only each tag's Value string
				// is kept, and the search's ETag is copied onto the new list.
				var smartTagValues = smartTagList?.Select(smartTag => smartTag.Value);
				return new UserTagList(smartTagValues ?? Enumerable.Empty<string>())
				{
					ETag = smartTagList?.ETag
				};
			}

			// Fallback for servers without smart tags; this call's result is returned as it comes.
			if (ServerFeatureSet.DataObjectAttachedTags.IsAvailable)
			{
				return await RunCallWithResultAsync(
					new GetAllDataObjectAttachedUserTagsRestCall(), cancellationToken, cachedEtag);
			}
			// Reached only when neither tag endpoint is available on the server.
			throw new NotSupportedOnBackendException();
		}

		public async Task<StreamWithETag> GetCraftyApiContentPackage(CancellationToken? cancellationToken = null, string cachedEtag = null)
		{
			// The check runs before the call object is created, so an unsupported server fails
			// without running any request.
			if (!ServerFeatureSet.CraftyContentPackageEndpoints.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}
			return await RunCallWithResultAsync(new GetCraftyApiContentPackageRestCall(), cancellationToken, cachedEtag);
		}

		public async Task<IViewObjectList> QueryContentView(
			ViewName viewName,
			string viewfields, ObjectTypeName objectType, int page, int entriesPerPage, [CanBeNull] Query query, QuerySortOrder sortOrder, AdvancedRecordSecurity advancedSecurity, CancellationToken? cancellationToken = null)
		{
			if (!ServerFeatureSet.QueryContentViews.IsAvailable)
			{
				throw new NotSupportedOnBackendException();
			}

			// Only the ascending flag of the sort order is passed on, and a null sort order passes
			// null.
			var call = new QueryContentViewByViewNameRestCall(
				QueryFilterSerializer, EntityMetadataBackend, viewName,
				viewfields, objectType, page, entriesPerPage, query, sortOrder?.Ascending, advancedSecurity);
			return await RunCallWithResultAsync(call, cancellationToken);
		}
	}
}
