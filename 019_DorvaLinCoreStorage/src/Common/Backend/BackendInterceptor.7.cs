using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Common.Events;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Maps.Geocoding;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.Aggregation;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        #region Methods

        // IBackend

        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(
            ObjectTypeName objectTypeName,
            FieldName aggregationFieldName,
            GroupedValueAggregation aggregation,
            IReadOnlyCollection<IQueryFilter> groupFilters,
            ObjectTypeName linkedToType,
            GUID linkedToGguid,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions,
            LorleRix.DomainEntity.Query.Query query,
            bool excludePrivateForeignRecords,
            CancellationToken? cancellationToken)
        {
            // The online check runs before any backend call, so when the device is offline the
            // call never reaches the server; whatever CheckOnlineStatus does on failure happens
            // before the await.
            CheckOnlineStatus();
            // ConfigureAwait(false) keeps the continuation off the caller's context, so a UI
            // thread blocked on this task cannot deadlock the wrapper.
            return await _onlineBackend
                .GetAggregatedLinkedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupFilters,
                    linkedToType, linkedToGguid, linkQueryDescriptions, query, excludePrivateForeignRecords,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        // IBackend

        public async Task<DataObjectList> GetAllDistributionListsAsync(string searchTerm,
            IReadOnlyCollection<SmartTag> smartTags,
            LorleRix.DomainEntity.Query.Query query,
            int page,
            int entriesPerPage,
            IReadOnlyCollection<FieldName> fields,
            CancellationToken? cancellationToken)
        {
            // Paging and field selection pass through unchanged; this wrapper does not check page
            // or entriesPerPage, so zero or negative values go to the server as given.
            CheckOnlineStatus();
            return await _onlineBackend
                .GetAllDistributionListsAsync(searchTerm, smartTags, query, page, entriesPerPage,
                    fields, cancellationToken).ConfigureAwait(false);
        }

        // IMetadataBackend

        public async Task<UserTagList> GetAllUserTags(string cachedEtag, CancellationToken? cancellationToken)
        {
            // The cached ETag is forwarded as is, so whether an unchanged tag list comes back
            // empty or in full depends on the online backend, not on this wrapper.
            CheckOnlineStatus();
            return await _onlineBackend.GetAllUserTags(cachedEtag, cancellationToken).ConfigureAwait(false);
        }

        // ICommonBackend

        public async Task<IDataObjectList> GetAvailableProducts(string searchTerm,
            LorleRix.DomainEntity.Query.Query query,
            int page,
            int entriesPerPage,
            CancellationToken? cancellationToken)
        {
            // A null or empty search term reaches the online backend unchanged; this wrapper adds
            // no default filter.
            CheckOnlineStatus();
            return await _onlineBackend
                .GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken)
                .ConfigureAwait(false);
        }

        // ICommonBackend

        public async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate,
            CancellationToken? cancellationToken)
        {
            // Start and end dates are not compared here, so a reversed range is left to the
            // server.
            CheckOnlineStatus();
            return await _onlineBackend.GetCalendarDuration(startDate, endDate, cancellationToken).ConfigureAwait(false);
        }

        // IBackend

        public async Task<IViewObjectList> GetCalendarViewList(CancellationToken? cancellationToken)
        {
            // Calendar views are fetched only from the server on each call; nothing is cached in
            // this wrapper.
            CheckOnlineStatus();
            return await _onlineBackend.GetCalendarViewList(cancellationToken).ConfigureAwait(false);
        }

        // IBackend

        public async Task<IViewObject> GetCalendarViewObject(GUID gguid, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.GetCalendarViewObject(gguid, cancellationToken).ConfigureAwait(false);
        }

        // IBackend

        public async Task<DataObjectList> GetCollectionDossier(GUID gguid,
            bool includeCorporateDossier,
            IEnumerable<ObjectTypeName> objectTypes,
            string searchTerm,
            int page,
            int entriesPerPage,
            CancellationToken? cancellationToken)
        {
            // The objectTypes sequence is handed over without being enumerated here, so a lazy
            // query runs inside the online backend.
            CheckOnlineStatus();
            return await _onlineBackend
                .GetCollectionDossier(gguid, includeCorporateDossier, objectTypes, searchTerm, page,
                    entriesPerPage, cancellationToken).ConfigureAwait(false);
        }

        // IBackend

        public async Task<DataObjectList> GetConflictingAppointments(
            DateTime startTime,
            DateTime endTime,
            IEnumerable<int> permissionOwnerIds,
            GUID excludedAppointmentGuid,
            CancellationToken? cancellationToken)
        {
            // The excluded appointment GUID lets the appointment being edited be left out of its
            // own conflict check.
            CheckOnlineStatus();
            return await _onlineBackend
                .GetConflictingAppointments(startTime, endTime, permissionOwnerIds, excludedAppointmentGuid,
                    cancellationToken).ConfigureAwait(false);
        }

        // IBackend

        public async Task<GeoSessionDataList> GetContactsInArea(string sessionId,
            double topLeftLatitude,
            double bottomRightLatitude,
            double topLeftLongitude,
            double bottomRightLongitude,
            int? zoomLevel,
            CancellationToken? cancellationToken)
        {
            // The bounding box goes through without validation; latitudes and longitudes in the
            // wrong order reach the server as given, and a null zoom level is passed on.
            CheckOnlineStatus();
            return await _onlineBackend.GetContactsInArea(sessionId, topLeftLatitude, bottomRightLatitude,
                topLeftLongitude, bottomRightLongitude, zoomLevel, cancellationToken).ConfigureAwait(false);
        }

        // IBackend

        public async Task<ContactsInGeoTileList> GetContactsInGeoTile(string sessionId,
            string geoTileId,
            CancellationToken? cancellationToken)
        {
            // The session id is expected to come from an earlier map query such as
            // GetContactsInArea; this wrapper does not check it.
            CheckOnlineStatus();
            return await _onlineBackend.GetContactsInGeoTile(sessionId, geoTileId, cancellationToken)
                .ConfigureAwait(false);
        }

        // IMetadataBackend

        public async Task<CountrySettingsObject> GetCountrySettings(string cachedEtag,
            CancellationToken? cancellationToken)
        {
            // Like GetAllUserTags, this passes the cached ETag through so the server can decide on
            // a cache hit.
            CheckOnlineStatus();
            return await _onlineBackend.GetCountrySettings(cachedEtag, cancellationToken).ConfigureAwait(false);
        }
        #endregion
    }
}
