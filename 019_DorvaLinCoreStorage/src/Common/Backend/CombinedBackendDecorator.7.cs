using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Services;
using LorleRix.DomainEntity.Tagging;
using LorleRix.Metadata;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public abstract partial class CombinedBackendDecorator : IBackend, ICommonBackend, IMetadataBackend
	{
        /// <summary>
        /// Each member awaits the combined backend and adds no logic, so results, exceptions and
        /// cancellation surface to the caller unchanged.
        /// </summary>
        public async Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags, CancellationToken? cancellationToken = null)
        {
            // The cast selects the ICommonBackend overload; without it the call could bind to a
            // different member of the same name on the combined backend's type.
            await ((ICommonBackend)this.CombinedBackend).SaveDataObjectSmartUserTags(objectTypeName, gguid, addedTags, removedTags, cancellationToken);
        }

		public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag,
			ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects,
			CancellationToken? cancellationToken = null)
		{
			// Cast for the same reason as the tag save: the call must go through the
			// ICommonBackend contract.
			await ((ICommonBackend)this.CombinedBackend).SaveDependentDataObjects(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects, cancellationToken);
		}

        public async Task<SmartTagList> SearchSmartTags(SmartTagType? type, string value, string source, string category, string any, int? page, int? entriesPerPage, bool includeDeactivated, bool includeStatusFields, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.SearchSmartTags(type, value, source, category, any, page, entriesPerPage, includeDeactivated, includeStatusFields, cancellationToken);
        }

        public async Task SetCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, CancellationToken? cancellationToken = null)
        {
            await this.CombinedBackend.SetCraftyAppSettings(appId, scope, values, cancellationToken);
        }

		/// <summary>
		/// The registration state is passed through as given; this wrapper does no validation of
		/// it.
		/// </summary>
		public async Task SetEventRegistrationState(GUID registrationGuid, string registrationState,
			CancellationToken? cancellationToken = null)
		{
			await this.CombinedBackend.SetEventRegistrationState(registrationGuid, registrationState, cancellationToken);
		}

		public async Task UpdateFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName,
			IStreamProvider contentStreamProvider, string etag,
			CancellationToken? cancellationToken)
		{
			// The token is passed on even when null; unlike the other members, this one has no
			// default, so callers must supply it explicitly.
			await this.CombinedBackend.UpdateFormattedFieldContent(objectTypeName, guid, fieldName, contentStreamProvider,
				etag, cancellationToken);
		}

        /// <summary>
        /// Returns the GUID produced by the combined backend for the updated recurrence, unchanged.
        /// </summary>
        public async Task<GUID> UpdateRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid,
            IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign,
            IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign,
            RecurrentEventUpdateType updateType,
            CancellationToken? cancellationToken = null)
        {
            return await this.CombinedBackend.UpdateRecurrentEvent(objectTypeName, periodGuid, referenceEvent,
                tagsToAssign, tagsToUnassign, linksToAssign, linksToUnassign, updateType, cancellationToken);
        }

		/// <summary>
		/// The address record's ETag is forwarded so the combined backend can tie the image to that
		/// version of the record.
		/// </summary>
		public async Task UploadAddressImage(GUID guid, IStreamProvider streamProvider, string mimeType,
			string eTagOfAddressRecord,
            CancellationToken? cancellationToken = null)
        {
            await this.CombinedBackend.UploadAddressImage(guid, streamProvider, mimeType, eTagOfAddressRecord,
                cancellationToken);
        }

        /// <summary>
        /// The stream provider is handed on as is; its ownership stays with the caller.
        /// </summary>
        public async Task<GUID> UploadFile(IStreamProvider streamProvider, string fileExtension, CancellationToken? cancellationToken = null)
        {
            return await this.CombinedBackend.UploadFile(streamProvider, fileExtension, cancellationToken);
        }

		public async Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery,
			CancellationToken? cancellationToken = null)
		{
			return await CombinedBackend.UvzCompanyNameSearch(companyNameQuery, cancellationToken);
		}
	}
}
