using VelreRa.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.ApiServer;
using LorleRix.DomainEntity.Crafty.ApiServer.PushApi;
using LorleRix.DomainEntity.Crafty.ApiServer.Sms;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Differentiators;
using LorleRix.DomainEntity.EventSourcing;
using LorleRix.DomainEntity.GreenOffice.Distributions;
using LorleRix.DomainEntity.GreenOffice.Mails;
using LorleRix.DomainEntity.GreenOffice.MapViews;
using LorleRix.DomainEntity.GreenOffice.Search;
using LorleRix.DomainEntity.GreenOffice.ServicePackages;
using LorleRix.DomainEntity.Recurrences;
using DorvaLin.Core.Base.ItemGenerator;
using DorvaLin.Core.Base.ItemGenerator.AttachmentInfo;
using DorvaLin.Core.DSL.Model.Generation;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, IMetadataBackend, ICommonBackend
    {
        public async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope,
            string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            // No online check here: the settings calls, the recurrent-event calls and the etag
            // conversion go straight to the online backend even when Online is false, so whatever
            // it does offline is what the caller sees.
            var settings =
                await _onlineBackend.GetCraftyAppSettings(appId, scope, cachedEtag, cancellationToken);

            return settings;
        }

        public async Task SetCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values,
            CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.SetCraftyAppSettings(appId, scope, values, cancellationToken);
        }

        public async Task ExtendCraftyAppSettings(string appId, CraftyAppSettingScope scope,
            CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove = null,
            CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.ExtendCraftyAppSettings(appId, scope, values, propertiesToRemove, cancellationToken);
        }

        public async Task<FailedGuidList> ActivateContactPersons(GUID companyGuid,
            CancellationToken? cancellationToken =
                null)
        {
            // Refuse before any request is built, so an offline caller gets NoConnectionException
            // instead of a transport error from the online backend.
            CheckOnlineStatus();
            return await _onlineBackend.ActivateContactPersons(companyGuid, cancellationToken);
        }

        /// <summary>
        /// Both overloads pass the GUIDs through unchanged; which online overload is picked depends
        /// only on the static type of addressGuids.
        /// </summary>
        public async Task AddAddressToDistributionListAsync(GUID distributionListGuid,
            IEnumerable<GUID> addressGuids)
        {
            CheckOnlineStatus();
            await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// An array argument binds to this overload rather than the IEnumerable one, since GUID[]
        /// is the closer match.
        /// </summary>
        public async Task AddAddressToDistributionListAsync(GUID distributionListGuid,
            GUID[] addressGuids)
        {
            CheckOnlineStatus();
            await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// The stream is handed over as is; this layer neither rewinds, copies nor disposes it, so
        /// position and lifetime stay with the caller.
        /// </summary>
        public async Task<GUID> ArchiveMail(Stream emlContent, ForeignEditPermission foreignEditPermission,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            var archiveMail = await _onlineBackend.ArchiveMail(emlContent, foreignEditPermission, cancellationToken);
            return archiveMail;
        }

        public async Task<IDataObject> CalculateTicketHotlineTimes(DateTime startDate, string priority,
            GUID serviceAgreementGuid, CancellationToken? cancellationToken = null)
            
        {
            CheckOnlineStatus();
            var calculateTicketHotlineTimes =
                await _onlineBackend.CalculateTicketHotlineTimes(startDate, priority, serviceAgreementGuid, cancellationToken);
            return calculateTicketHotlineTimes;
        }

        public async Task CheckLogin(CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.CheckLogin(cancellationToken);
        }

        public async Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            var checkSubscription = await _onlineBackend.CheckSubscription(subscriptionType, cancellationToken);
            return checkSubscription;
        }

        /// <summary>
        /// cancellationToken has no default here, unlike the other calls, so every caller must pass
        /// it, even if only null.
        /// </summary>
        public async Task CheckoutDocument(GUID guid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            await _onlineBackend.CheckoutDocument(guid, outputFile, cancellationToken);
        }

        /// <summary>
        /// etag and createNewVersion are forwarded unchanged; this layer does no version or etag
        /// handling of its own.
        /// </summary>
        public async Task CheckinDocument(GUID documentGuid, string etag, ICrossPlatformFile fileToCheckin,
            string fileExtension, bool createNewVersion = false, CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            await _onlineBackend.CheckinDocument(documentGuid, etag, fileToCheckin, fileExtension, createNewVersion, cancellationToken);
        }

        /// <summary>
        /// Takes no cancellation token, so once the online check passes the close cannot be
        /// cancelled from this layer.
        /// </summary>
        public async Task<MapViewSession> CloseMapViewSession(MapViewSession mapViewSession)
        {
            CheckOnlineStatus();
            var closeMapViewSession = await _onlineBackend.CloseMapViewSession(mapViewSession);
            return closeMapViewSession;
        }

        public async Task<DataObjectTag> CommitDuplicatedDataObject(IDataObject dataObject,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            var commitDuplicatedDataObject = await _onlineBackend.CommitDuplicatedDataObject(dataObject, cancellationToken);
            return commitDuplicatedDataObject;
        }

        /// <summary>
        /// Synchronous and unchecked; the conversion is delegated as is and the result returned
        /// untouched.
        /// </summary>
        protected string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag)
        {
            return _onlineBackend.ConvertSyncRecordEtagToBackendRecordEtag(syncRecordEtag);
        }

        /// <summary>
        /// Throws a <see cref="NoConnectionException"/> if the application currently has not access to the Internet.
        /// </summary>
        private void CheckOnlineStatus()
        {
            // Online is read once per call, so connectivity lost after this check surfaces from
            // the online backend's own call rather than as NoConnectionException.
            if (!Online)
            {
                throw new NoConnectionException();
            }
        }

        /// <summary>
        /// Creation, update and deletion of recurrent events skip CheckOnlineStatus, like the
        /// settings calls above.
        /// </summary>
        public async Task<GUID> CreateRecurrentEvent(ObjectTypeName objectTypeName, IDataObject referenceEvent,
            IReadOnlyCollection<string> tags, IReadOnlyCollection<LinkObject> links,
            CancellationToken? cancellationToken = null)
        {
            var result =
                await _onlineBackend.CreateRecurrentEvent(objectTypeName, referenceEvent, tags, links,
                    cancellationToken);
            return result;
        }

        public async Task<GUID> UpdateRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid,
            IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign,
            IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign,
            RecurrentEventUpdateType updateType, CancellationToken? cancellationToken = null)
        {
            var result =
                await _onlineBackend.UpdateRecurrentEvent(objectTypeName, periodGuid, referenceEvent, tagsToAssign,
                    tagsToUnassign, linksToAssign, linksToUnassign, updateType, cancellationToken);
            return result;
        }

        public async Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid,
            CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.DeleteRecurrentEvent(objectTypeName, periodGuid, cancellationToken);
        }
    }
}
