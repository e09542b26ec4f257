using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    /// This is a decorator for a combined backend. The methods that are not overwritten work as if they
    /// were called on the combined backend instance.
    /// </summary>
    public abstract partial class CombinedBackendDecorator:IBackend, ICommonBackend, IMetadataBackend
    {
        #region IBackend Members

        /// <summary>
        /// Every method awaits the combined backend rather than returning its task, so this
        /// method's frame appears in the trace and an override can wrap the call. The nullable
        /// cancellation token is passed on unchanged, so null means whatever the combined backend
        /// treats as no token.
        /// </summary>
        public virtual async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = null)
        {
            // The cast picks the ICommonBackend member, which is needed if the combined backend
            // implements it explicitly or if IBackend has a member with the same signature. If the
            // instance does not implement ICommonBackend, the cast throws InvalidCastException
            // before any request is made.
            return await ((ICommonBackend)CombinedBackend).GetCalendarDuration(startDate, endDate, cancellationToken);
        }

        /// <summary>
        /// The cached ETag is handed through untouched. Any cache check happens in the combined
        /// backend, not here.
        /// </summary>
        public virtual async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag, CancellationToken? cancellationToken = null)
        {
            // The cast picks the IMetadataBackend member. It throws InvalidCastException if the
            // combined backend does not implement that interface.
            return await ((IMetadataBackend)CombinedBackend).GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
        }

        public virtual async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            // There is no cast here, so this goes through the member visible on the declared type
            // of CombinedBackend.
            return await CombinedBackend.GetCraftyAppSettings(appId, scope, cachedEtag, cancellationToken);
        }

        public virtual async Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetCraftyIcon(iconReference, cachedEtag, cancellationToken);
        }

        public virtual async Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetCraftyIconPackage(iconReferences, cancellationToken);
        }

        public virtual async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            return await ((IMetadataBackend)CombinedBackend).GetCraftyScriptBundle(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// The page and entriesPerPage values are not checked here. Zero or negative numbers reach
        /// the combined backend as given.
        /// </summary>
        public virtual async Task<JournalEntries> GetDataObjectJournal(ObjectTypeName objectTypeName, GUID guid, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetDataObjectJournal(objectTypeName,guid,page,entriesPerPage,cancellationToken);
        }

        public virtual async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type, string source, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            return await ((ICommonBackend)CombinedBackend).GetDataObjectSmartTags(objectTypeName,gguid, type, source, cachedEtag, cancellationToken);
        }

        public virtual async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, ObjectTypeName dependentDataObjectTypeName, CancellationToken? cancellationToken = null)
        {
            return await ((ICommonBackend)CombinedBackend).GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName, cancellationToken);
        }

        /// <summary>
        /// The default -1 for page and entriesPerPage, and the null fields list, are forwarded as
        /// they are. Their meaning is left to the combined backend.
        /// </summary>
        public virtual async Task<DataObjectList> GetDistributionListsForAddressAsync(GUID addressGuid, string searchTerm, IReadOnlyCollection<SmartTag> smartTags, Query query, int page = -1, int entriesPerPage = -1, IReadOnlyCollection<FieldName> fields = null, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetDistributionListsForAddressAsync(addressGuid, searchTerm, smartTags, query, page, entriesPerPage, fields, cancellationToken);
        }

        public virtual async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag, CancellationToken? cancellationToken = null)
        {
            return await ((IMetadataBackend)CombinedBackend).GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);
        }

        public virtual async Task<BinaryResponse> GetEmail(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            return await this.CombinedBackend.GetEmail(emailGguid, cancellationToken);
        }

        public virtual async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null)
        {
            return await ((ICommonBackend)CombinedBackend).GetEmailAttachmentInformation(guid, cancellationToken);
        }

        #endregion
    }
}
