/*
 * Forwards app settings, contact, distribution list, hotline time, subscription, duplicate commit
 * and recurrent event calls to the backend held in _onlineBackend, and returns its results
 * unchanged. Before forwarding, the contact, distribution list, hotline time, subscription and
 * duplicate commit methods call CheckOnlineStatus, which reads Online and throws
 * NoConnectionException when it is false. The app settings, etag conversion and recurrent event
 * methods forward without that check. This part keeps no state of its own beyond reading Online
 * and _onlineBackend.
 */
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
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Recurrences;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, IMetadataBackend, ICommonBackend
    {
        /// <summary>
        /// There is no Online check here, so what happens offline is up to _onlineBackend;
        /// cachedEtag is passed through as given, including null.
        /// </summary>
        public async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope,
            string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            var settings =
                await _onlineBackend.GetCraftyAppSettings(appId, scope, cachedEtag, cancellationToken);

            return settings;
        }

        public async Task SetCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values,
            CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.SetCraftyAppSettings(appId, scope, values, cancellationToken);
        }

        /// <summary>
        /// propertiesToRemove defaults to null and reaches _onlineBackend as null when the caller
        /// omits it.
        /// </summary>
        public async Task ExtendCraftyAppSettings(string appId, CraftyAppSettingScope scope,
            CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove = null,
            CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.ExtendCraftyAppSettings(appId, scope, values, propertiesToRemove, cancellationToken);
        }

        /// <summary>
        /// Because the method is async, a NoConnectionException from CheckOnlineStatus is not
        /// thrown at the call. It is stored in the returned task and surfaces when the caller
        /// awaits it.
        /// </summary>
        public async Task<FailedGuidList> ActivateContactPersons(GUID companyGuid,
            CancellationToken? cancellationToken =
                null)
        {
            CheckOnlineStatus();
            return await _onlineBackend.ActivateContactPersons(companyGuid, cancellationToken);
        }

        /// <summary>
        /// This overload and the GUID[] one below forward to the same _onlineBackend method.
        /// Neither takes a cancellation token, so these calls cannot be cancelled from here.
        /// </summary>
        public async Task AddAddressToDistributionListAsync(GUID distributionListGuid,
            IEnumerable<GUID> addressGuids)
        {
            CheckOnlineStatus();
            await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// A GUID[] argument binds to this overload rather than the IEnumerable one, since an
        /// identity conversion is the better match.
        /// </summary>
        public async Task AddAddressToDistributionListAsync(GUID distributionListGuid,
            GUID[] addressGuids)
        {
            CheckOnlineStatus();
            await _onlineBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// The computed times come back as a generic IDataObject from _onlineBackend and are
        /// returned without inspection.
        /// </summary>
        public async Task<IDataObject> CalculateTicketHotlineTimes(DateTime startDate, string priority,
            GUID serviceAgreementGuid, CancellationToken? cancellationToken = null)
            
        {
            CheckOnlineStatus();
            var calculateTicketHotlineTimes =
                await _onlineBackend.CalculateTicketHotlineTimes(startDate, priority, serviceAgreementGuid, cancellationToken);
            return calculateTicketHotlineTimes;
        }

        public async Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            var checkSubscription = await _onlineBackend.CheckSubscription(subscriptionType, cancellationToken);
            return checkSubscription;
        }

        public async Task<DataObjectTag> CommitDuplicatedDataObject(IDataObject dataObject,
            CancellationToken? cancellationToken = null)
        {
            CheckOnlineStatus();
            var commitDuplicatedDataObject = await _onlineBackend.CommitDuplicatedDataObject(dataObject, cancellationToken);
            return commitDuplicatedDataObject;
        }

        /// <summary>
        /// Synchronous and protected, for use by derived classes. It skips the Online check and
        /// delegates the conversion entirely to _onlineBackend.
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
            // Online is read on every call, so a connection lost between two calls is caught on
            // the next one.
            if (!Online)
            {
                throw new NoConnectionException(null);
            }
        }

        /// <summary>
        /// None of the three recurrent event methods checks Online before forwarding.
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

        /// <summary>
        /// The GUID returned is whatever _onlineBackend reports; this method does not compare it
        /// with periodGuid.
        /// </summary>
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

        /// <summary>
        /// The deletion completes when _onlineBackend's task completes; any exception from it
        /// propagates to the caller.
        /// </summary>
        public async Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid,
            CancellationToken? cancellationToken = null)
        {
            await _onlineBackend.DeleteRecurrentEvent(objectTypeName, periodGuid, cancellationToken);
        }
    }
}
