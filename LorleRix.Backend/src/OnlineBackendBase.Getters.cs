/*
 * Fetches data from the server for OnlineBackendBase. Each getter builds a REST call object from
 * its arguments and passes it to the shared RunCallWithResultAsync, along with the optional
 * cancellation token and, where the getter accepts one, a cached ETag; it returns whatever that
 * call yields. The getters for email without attachments and for Crafty app settings first check
 * ServerFeatureSet and throw NotSupportedOnBackendException, before any request, when the server
 * lacks the feature. Journal info is the only getter that sends several requests and merges their
 * results. No fields are declared here; the calls read the inherited Settings,
 * TeamFilterSerializer and ServerFeatureSet.
 */
namespace LorleRix.Backend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using LorleRix.Backend.Exceptions;
    using LorleRix.Backend.Rest;
    using LorleRix.Backend.Rest.Calls;
    using LorleRix.Backend.Rest.Calls.Crafty.DataStructures;
    using LorleRix.Backend.Rest.Calls.Crafty.Settings;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Crafty.Settings;
    using LorleRix.DomainEntity.Settings;

    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <summary>
        /// Looks up the file information for an email's attachments with a single call keyed by the
        /// given GUID.
        /// </summary>
        public async Task<DataObjectFileInfoList> GetEmailAttachmentObjectInformationAsync(
            GUID guid,
            System.Threading.CancellationToken? cancellationToken = null) =>
            await RunCallWithResultAsync(new GetEmailAttachmentInformationRestCall(guid), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Shares GetEmailRestCall with GetEmailAsMimeAsync; the boolean passed to the call is the
        /// only difference between the two requests.
        /// </summary>
        public async Task<BinaryResponse> GetEmailAsMimeWithoutAttachmentsAsync(
            GUID emailGguid,
            System.Threading.CancellationToken? cancellationToken = null)
        {
            // The feature check runs before the call object is built, so an older server gets the
            // exception and no request is sent.
            if (!ServerFeatureSet.EmailEndpointCanExcludeAttachments.IsAvailable)
                throw new NotSupportedOnBackendException();

            // true asks the endpoint to leave the attachments out of the MIME content.
            return await RunCallWithResultAsync(new GetEmailRestCall(emailGguid, true), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Passing false keeps the attachments, and this path has no feature check, so it works on
        /// servers without EmailEndpointCanExcludeAttachments.
        /// </summary>
        public async Task<BinaryResponse> GetEmailAsMimeAsync(
            GUID emailGguid,
            System.Threading.CancellationToken? cancellationToken = null) =>
            await RunCallWithResultAsync(new GetEmailRestCall(emailGguid, false), cancellationToken).ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<SizedStream> GetFileAsync(
            IDataObject fileObject,
            System.Threading.CancellationToken? cancellationToken = null) =>
            await RunCallWithResultAsync(new GetFileRestCall(fileObject), cancellationToken).ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<SizedStream> GetFileAsync(
            GUID guid,
            System.Threading.CancellationToken? cancellationToken = null) =>
            await RunCallWithResultAsync(new GetFileRestCall(guid), cancellationToken).ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<BinaryResponse> GetFormattedFieldContentAsync(
            ObjectTypeName objectTypeName,
            GUID guid,
            FieldName fieldName,
            System.Threading.CancellationToken? cancellationToken = null) =>
            await RunCallWithResultAsync(new GetFormattedFieldContentRestCall(objectTypeName, guid, fieldName), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// The cachedEtag is forwarded unchanged to RunCallWithResultAsync; the same pattern is
        /// used by every getter that takes one.
        /// </summary>
        public async Task<GeneralSettingsObject> GetGeneralSettingsAsync(
            System.Threading.CancellationToken? cancellationToken = null,
            string cachedEtag = null) =>
            await RunCallWithResultAsync(
                new GetGeneralSettingsRestCall(),
                cancellationToken,
                cachedEtag).ConfigureAwait(false);

        public async Task<PermissionOwnerList<GroupObject>> GetGroupsAsync(
            System.Threading.CancellationToken? cancellationToken = null,
            string cachedEtag = null) =>
            await RunCallWithResultAsync(
                new GetGroupsRestCall(),
                cancellationToken,
                cachedEtag).ConfigureAwait(false);

        public async Task<PermissionOwnerList<GroupObject>> GetGroupsWithForeignEditPermissionsAsync(
            IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType,
            System.Threading.CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            var call = new GetGroupsWithForeignEditPermissionsRestCall();

            // The object types must be added to the call before it is run, because the call
            // carries them into the request; an empty sequence adds nothing.
            call.GrantedForeignEditPermissionTypes.AddRange(foreignEditPermissionsForObjectType);

            return await RunCallWithResultAsync(call, cancellationToken, cachedEtag).ConfigureAwait(false);
        }

        /// <summary>
        /// The appId is passed to a call for the effective setting values rather than the stored
        /// ones.
        /// </summary>
        public async Task<CraftyAppSettingValues> GetCraftyAppSettingsAsync(
            string appId,
            System.Threading.CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // Like the email check, this runs before any request is sent.
            if (!ServerFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
                throw new NotSupportedOnBackendException();

            return await RunCallWithResultAsync(new GetEffectiveCraftyAppSettingValuesRestCall(appId), cancellationToken, cachedEtag).ConfigureAwait(false);
        }

        /// <summary>
        /// This getter takes no cancellation token, and none is passed to the calls it runs.
        /// </summary>
        public async Task<JournalInfoList> GetJournalInfoAsync(
            System.Collections.Generic.IEnumerable<GUID> guids,
            ObjectTypeName objectTypeName)
        {
            // Enumerable.ToList throws ArgumentNullException on a null guids argument before any
            // request is sent; 100 is the size passed for each chunk.
            var guidLists = DivideListForSmallerLists(guids.ToList(), 100);
            var journalInfoList = new JournalInfoList();

            // The chunks are requested one after another, each awaited before the next starts, so
            // one request is sent per chunk; an empty input gives an empty JournalInfoList.
            foreach (var partialGUIDList in guidLists)
            {
                var jl = await RunCallWithResultAsync(
                            new JournalInfoRestCall(
                                        TeamFilterSerializer,
                                        objectTypeName,
                                        partialGUIDList)).ConfigureAwait(false);

                // Each chunk's result is merged into the single list that is returned.
                journalInfoList.Add(jl);
            }

            return journalInfoList;
        }

        /// <summary>
        /// Note the argument order: the call receives the source type before the target type, which
        /// is the reverse of this method's parameters.
        /// </summary>
        public async Task<IDataObjectList> GetLinkedObjectsAsync(
            ObjectTypeName targetObjectTypeName,
            ObjectTypeName sourceObjectTypeName,
            GUID sourceGuid,
            LinkQueryDescription linkQueryDescription,
            IReadOnlyCollection<FieldName> fields,
            bool considerUncommittedRecords,
            System.Threading.CancellationToken? cancellationToken = null) =>
            await RunCallWithResultAsync(
                new GetLinkedObjectsRestCall(Settings, sourceObjectTypeName, targetObjectTypeName, sourceGuid,
                                               linkQueryDescription, fields, considerUncommittedRecords),
                cancellationToken).ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<IDataObject> GetObjectAsync(
            ObjectTypeName objectTypeName,
            GUID guid,
            IReadOnlyCollection<FieldName> fields,
            bool considerUncommittedRecords,
            System.Threading.CancellationToken? cancellationToken = null) =>
            (await RunCallWithResultAsync(new GetObjectRestCall(Settings, objectTypeName, guid, fields, considerUncommittedRecords), cancellationToken).ConfigureAwait(false));

        /// <summary>
        /// The result is a DossierSettingsObject fetched through GetDossierSettingsRestCall,
        /// despite the method's name.
        /// </summary>
        public async Task<DossierSettingsObject> GetUserSettingsAsync(
            System.Threading.CancellationToken? cancellationToken = null,
            string cachedEtag = null) =>
            await RunCallWithResultAsync(
                new GetDossierSettingsRestCall(),
                cancellationToken,
                cachedEtag).ConfigureAwait(false);
    }
}
