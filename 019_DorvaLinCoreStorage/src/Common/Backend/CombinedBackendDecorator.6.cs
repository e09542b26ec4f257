using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Security;
using LorleRix.Types;
using DorvaLin.Core.Storage.Api.Attachment;
using DorvaLin.Core.Storage.Api.Installer;
using DorvaLin.Core.Storage.Api.Property;
using DorvaLin.Core.Storage.Api.Security;
using DorvaLin.Core.DomainEntity.Installer;
using DorvaLin.Core.Storage.Api.Common;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
	{
		#region metadata
		/// <summary>
		/// Each member here awaits the matching call on CombinedBackend and returns its result
		/// unchanged, so faults and cancellation from that backend reach the caller as they are.
		/// </summary>
		public async Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetServerSupportedLanguages(cachedEtag, cancellationToken);
		}

		public async Task<ServerVersionInformation> GetServerVersionInformation(string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetServerVersionInformation(cachedEtag, cancellationToken);
		}

		/// <summary>
		/// propertyGroups is handed over as given, so an empty or null sequence is left to
		/// CombinedBackend to accept or reject.
		/// </summary>
		public async Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.LoadServerProperties(propertyGroups, cachedEtag, cancellationToken);
		}
		#endregion

		#region resource
		// иконки
		public async Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag = null, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetSmartTagIcon(iconId, cachedEtag, cancellationToken);
		}
		#endregion

		/// <summary>
		/// The body comes back as a BinaryResponse, untouched here.
		/// </summary>
		public async Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetEmailBody(emailGguid, cancellationToken);
		}

		public async Task<BinaryResponse> GetFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return await CombinedBackend.GetFormattedFieldContent(objectTypeName, guid, fieldName, cancellationToken);
		}

		/// <summary>
		/// Unlike most members, this takes no cancellation token, so the call cannot be cancelled
		/// from this layer.
		/// </summary>
		public async Task<LoginInformationObject> GetLastLoginInformation()
		{
			return await CombinedBackend.GetLastLoginInformation();
		}

		public async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
		}

		public async Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, cancellationToken);
		}

		/// <summary>
		/// No cancellation token is taken or passed, so a slow template load cannot be cancelled
		/// through this wrapper.
		/// </summary>
		public async Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName)
		{
			var result = await CombinedBackend.GetReportTemplates(objectTypeName);

			return result;
		}

		public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid, CancellationToken? cancellationToken = null)
		{
			var result = await CombinedBackend.GetSurveyTemplates(objectTypeName, guid, cancellationToken);

			return result;
		}

		public async Task<UvzCompanyInfo> GetUvzCompanyInfo(string ebidNumber, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			var result = await CombinedBackend.GetUvzCompanyInfo(ebidNumber, cancellationToken);
			return result;
		}

		/// <summary>
		/// The list, the new value and the changed field go over as one request; any recalculated
		/// positions come only from the returned list.
		/// </summary>
		public async Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid, CancellationToken? cancellationToken = null)
		{
			var result = await CombinedBackend.RecalculateOpportunityPositions(opportunityPositions, newValue, changedField, addressGuid, cancellationToken);

			return result;
		}

		/// <summary>
		/// Both tag collections are passed together in a single call; how a tag listed as both
		/// added and removed is handled depends on the backend.
		/// </summary>
		public async Task UpdateTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags, CancellationToken? cancellationToken = null)
		{
			await CombinedBackend.UpdateTags(objectTypeName, gguid, addedTags, removedTags, cancellationToken);
		}
	}
}
