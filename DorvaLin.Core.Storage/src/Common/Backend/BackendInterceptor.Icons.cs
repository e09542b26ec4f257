/*
 * Forwards icon, setting-schema, script-bundle, journal and smart-tag requests to the online
 * backend held in _onlineBackend. Every method here first calls CheckOnlineStatus and only then
 * awaits the matching _onlineBackend call. Each passes its arguments through unchanged and returns
 * that call's result as is, so none of these reads has an offline path in this part of the class.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;


using System;
using System.Collections;
using System.Collections.Concurrent;


namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        /// <summary>
        /// Virtual, like GetCraftyScriptBundle and GetDataObjectSmartTags, so a derived interceptor
        /// can replace the forwarding; the other methods here cannot be overridden.
        /// </summary>
        public virtual async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // The check comes before the backend call, so _onlineBackend is reached only after
            // CheckOnlineStatus returns.
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// cachedEtag is handed on untouched, so the online backend alone decides what the returned
        /// StreamWithETag holds for a matching tag.
        /// </summary>
        public async Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyIcon(iconReference, cachedEtag, cancellationToken);
        }

        public async Task<StreamWithETag> GetObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetObjectTypeIcon(iconType, objectTypeName, subType, width, height, cachedEtag, cancellationToken);
        }

        public async Task<StreamWithETag> GetFileTypeIcon(string fileType, int width, int height, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetFileTypeIcon(fileType, width, height, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// The reference sequence is not enumerated here, so any enumeration, and its cost, happens
        /// inside the online backend's call.
        /// </summary>
        public async Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyIconPackage(iconReferences, cancellationToken);
        }

        public virtual async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCraftyScriptBundle(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
        }

        /// <summary>
        /// page and entriesPerPage are passed on without range checks, so the online backend
        /// defines what zero or negative values do.
        /// </summary>
        public async Task<JournalEntries> GetDataObjectJournal(ObjectTypeName objectTypeName, GUID guid, int page, int entriesPerPage, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetDataObjectJournal(objectTypeName, guid, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        /// A null type or source is forwarded as given rather than replaced with a default.
        /// </summary>
        public virtual async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type, string source, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
        }
    }
}
