/*
 * Turns save, link, smart-tag, app-setting, synchronization and update requests into REST call
 * objects and runs them through the inherited RunCallWithResultAsync or RunCallWithoutResultAsync
 * helpers. Smart-tag search and app-setting writes first read ServerFeatureSet and throw
 * NotSupportedOnBackendException when the server lacks the feature. Link saving runs every delete,
 * then every create, gathers each BackendException per link, and throws one combined exception at
 * the end. Formatted-content updates turn a ConflictException into one that names the field.
 */
namespace LorleRix.Backend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Storage;
    using DomainEntity;
    using DomainEntity.Crafty;
    using DomainEntity.Crafty.Settings;
    using DomainEntity.Synchronization;
    using DomainEntity.Tagging;
    using Exceptions;
    using MimeKit;
    using Newtonsoft.Json;
    using Rest;
    using Rest.Calls;
    using Rest.Calls.Crafty;
    using Rest.Calls.Crafty.Settings;
    using Rest.Calls.PushNotifications;
    using Rest.Calls.Synchronization;
    using Rest.Calls.Tagging;
    using Services;
    using Utils;

    /// <summary>
    /// Incapsulates shared Xrm server api communication logic for online backend.
    /// </summary>
    public abstract partial class OnlineBackendBase : Rest.RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <summary>
        /// Saves dependent data objects of the given parent object.
        /// </summary>
        /// <param name="parentObjectTypeName">Object type of the parent object.</param>
        /// <param name="parentGuid">Guid of the parent object.</param>
        /// <param name="parentETag">ETag of the parent object.</param>
        /// <param name="dependentDataObjectTypeName">Object type of the (dependent) object to save.</param>
        /// <param name="dependentObjects">The dependent object to save.</param>
        public virtual async Task SaveDependentDataObjectsAsync(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag, ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects, CancellationToken? cancellationToken)
        {
            // The call's result is awaited but discarded, so callers learn of failure only through
            // exceptions.
            await RunCallWithResultAsync(new SaveDependentDataObjectsRestCall(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName, dependentObjects), cancellationToken);
        }

        /// <summary>
        /// A null collection counts as empty. All deletes run before any create.
        /// </summary>
        public virtual async Task SaveLinksAsync(IReadOnlyCollection<LinkObject> linksToDelete, IReadOnlyCollection<LinkObject> linksToCreate, CancellationToken? cancellationToken)
        {
            var deleteErrors = new Dictionary<LinkObject, BackendException>();
            foreach (var link in linksToDelete ?? Enumerable.Empty<LinkObject>())
            {
                try
                {
                    // Only BackendException is caught, so a failed delete does not stop the loop,
                    // but any other exception type ends the whole method at once.
                    await DeleteLink(link, cancellationToken);
                }
                catch (BackendException e)
                {
                    deleteErrors.Add(link, e);
                }
            }
            
            var createErrors = new Dictionary<LinkObject, BackendException>();
            // Creates still run when some deletes failed.
            foreach (var link in linksToCreate ?? Enumerable.Empty<LinkObject>())
            {
                try
                {
                    await CreateLink(link, cancellationToken);
                }
                catch (BackendException e)
                {
                    createErrors.Add(link, e);
                }
            }
            
            // Example: one delete fails and two creates succeed; the exception then carries one
            // delete error and no create errors. The work that succeeded is not undone.
            if (createErrors.Any() || deleteErrors.Any())
            {
                throw new Exceptions.LinkSaveBackendException(createErrors, deleteErrors);
            }
        }

        public async Task<SmartTagList> SearchSmartTags(SmartTagType? type, string value, string source, string category, string any, int? page, int? entriesPerPage, bool includeDeactivated, bool includeStatusFields, CancellationToken? cancellationToken)
        {
            // Execute this feature only if the server supports it.
            if (!ServerFeatureSet.SmartTags.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // Null filters and paging values are passed to the call unchanged.
            return await RunCallWithResultAsync(new SearchSmartTagsRestCall
            {
                Type = type,
                Value = value,
                Source = source,
                Category = category,
                Any = any,
                Page = page,
                EntriesPerPage = entriesPerPage,
                IncludeDeactivated = includeDeactivated,
                IncludeStatusFields = includeStatusFields
            }, cancellationToken);
        }

        public virtual async Task SetCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, CancellationToken? cancellationToken)
        {
            // Execute this feature only if the server supports it.
            if (!ServerFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            await RunCallWithoutResultAsync(new SetCraftyAppSettingValuesRestCall(appId, scope, values), cancellationToken);
        }

        public async Task<ISyncConfiguration> StartSynchronization(ISyncId syncId, SyncType type, CancellationToken? cancellationToken)
        {
            // Unlike the smart-tag and app-setting methods, this one does no feature check.
            var call = new StartSynchronizationRestCall(syncId, type);

            return await RunCallWithResultAsync(call, cancellationToken);
        }

        public virtual async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool tagAsRecentlyUsed)
        {
            // The recently-used flag is set through the initializer, not through the constructor.
            var call = new UpdateDataObjectRestCall(dataObject)
            {
                TagAsRecentlyUsed = tagAsRecentlyUsed
            };

            // No cancellation token is passed here, so this update cannot be cancelled by the
            // caller.
            return await RunCallWithResultAsync(call);
        }


        public virtual async Task<DataObjectTag> UpdateDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject)
        {
            var call = new UpdateDependentDataObjectRestCall(parentObjectTypeName, parentGguid, dataObject);

            // No cancellation token is passed here either, and the parent is identified only by
            // type and GUID.
            return await RunCallWithResultAsync(call);
        }


        public virtual async Task UpdateFile(ObjectTypeName objectTypeName, GUID gguid, string etag, ICrossPlatformFile file, string fileExtension, CancellationToken? cancellationToken)
        {
            // This call receives the whole ServerFeatureSet, so any feature-dependent behaviour of
            // the upload is decided inside the call.
            await RunCallWithoutResultAsync(new UpdateFileRestCall(ServerFeatureSet, objectTypeName, gguid, etag, file, fileExtension), cancellationToken);
        }

        public virtual async Task UpdateFormattedFieldContent(ObjectTypeName objectTypeName, GUID guid, FieldName fieldName, VelreRa.Data.IStreamProvider contentStreamProvider, string etag, CancellationToken? cancellationToken)
        {
            try
            {
                // The etag goes with the content, and the server answers a mismatch with a
                // conflict.
                await RunCallWithoutResultAsync(new UpdateFormattedFieldContentRestCall(objectTypeName, guid, fieldName, contentStreamProvider, etag), cancellationToken);
            }
            catch (ConflictException)
            {
                // Only the field name is kept; the original ConflictException is not attached as
                // an inner exception.
                throw new ConflictedFormattedContentException(fieldName);
            }
        }
    }
}
