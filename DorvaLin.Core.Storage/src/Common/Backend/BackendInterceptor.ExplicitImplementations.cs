/*
 * Sends metadata, lookup and search requests straight to the object held in _onlineBackend, with
 * no local or cached path. Every member here takes the same two steps: it runs CheckOnlineStatus,
 * then awaits the same-named member of _onlineBackend through an interface cast and returns that
 * result unchanged. These are explicit interface implementations, so callers reach them only
 * through an IBackend, ICommonBackend or IMetadataBackend reference. The forwarded call starts
 * only after the status check returns normally.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Maps;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        async Task<SmartSearchSettingsObject> IMetadataBackend.GetSmartSearchSettings(string cachedEtag, CancellationToken? cancellationToken)
        {
            // Because the method is async, an exception from this check or from the forwarded call
            // is stored in the returned task and appears when the caller awaits it, not at the
            // call itself.
            this.CheckOnlineStatus();
            // The cast selects the interface member, which is needed if _onlineBackend implements
            // IMetadataBackend explicitly, as this class does.
            return await ((IMetadataBackend)this._onlineBackend).GetSmartSearchSettings(cachedEtag, cancellationToken);
        }

        async Task<ContactsInGeoTileList> IBackend.GetProximityContacts(string sessionId, double? searchCenterLatitude, double? searchCenterLongitude, double? searchRadius, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            // The nullable coordinates and radius are passed as they are, so a null reaches the
            // online backend as null.
            return await ((IBackend)this._onlineBackend).GetProximityContacts(sessionId, searchCenterLatitude, searchCenterLongitude, searchRadius, cancellationToken);
        }

        async Task<SalutationsCollection> IBackend.GetSalutationsForCountry(string countryCode, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            return await ((IBackend)this._onlineBackend).GetSalutationsForCountry(countryCode, cancellationToken);
        }

        async Task<Schema> IMetadataBackend.GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            return await ((IMetadataBackend)this._onlineBackend).GetSchema(objectTypeName, cancellationToken);
        }

        async Task<ServerSupportedLanguageList> IMetadataBackend.GetServerSupportedLanguages(string cachedEtag, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            // cachedEtag is passed unchanged, and this layer neither reads nor stores it.
            return await ((IMetadataBackend)this._onlineBackend).GetServerSupportedLanguages(cachedEtag, cancellationToken);
        }

        async Task<ServerVersionInformation> IMetadataBackend.GetServerVersionInformation(string cachedEtag, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            return await ((IMetadataBackend)this._onlineBackend).GetServerVersionInformation(cachedEtag, cancellationToken);
        }

        async Task<IDataObjectList> IBackend.GetServiceAgreementsForTicket(GUID customerGuid, GUID submitterGuid, string searchTerm, IReadOnlyCollection<FieldName> fields, TeamFilter teamFilter, IEnumerable<IQueryOrdering> orderBy, int page, int entriesPerPage, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            // page and entriesPerPage are not range-checked here, so zero or negative values reach
            // the online backend unchanged.
            return await ((IBackend)this._onlineBackend).GetServiceAgreementsForTicket(customerGuid, submitterGuid, searchTerm, fields, teamFilter, orderBy, page, entriesPerPage, cancellationToken);
        }

        async Task<IDataObjectList> ICommonBackend.GetRecentlyUsedDataObjectList(ObjectTypeName objectTypeName, IReadOnlyCollection<FieldName> fields, Query query, int? limit, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            // A null limit is forwarded as null and is not replaced with a default.
            return await ((ICommonBackend)this._onlineBackend).GetRecentlyUsedDataObjectList(objectTypeName, fields, query, limit, cancellationToken);
        }

        async Task<ReportTemplateList> IBackend.GetReportTemplates(ObjectTypeName objectTypeName)
        {
            this.CheckOnlineStatus();
            // This member has no CancellationToken parameter, so only the type name is forwarded.
            return await ((IBackend)this._onlineBackend).GetReportTemplates(objectTypeName);
        }

        async Task<PermissionOwnerList<ResourceObject>> IMetadataBackend.GetResources(string cachedEtag, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            return await ((IMetadataBackend)this._onlineBackend).GetResources(cachedEtag, cancellationToken);
        }

        async Task<PermissionOwnerList<ResourceObject>> IMetadataBackend.GetResources(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            // This overload differs from the one above only in the extra object-type list it
            // forwards.
            return await ((IMetadataBackend)this._onlineBackend).GetResources(foreignEditPermissionsForObjectType, cachedEtag, cancellationToken);
        }

        async Task<PublicHolidayCollection> IMetadataBackend.GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag, CancellationToken? cancellationToken)
        {
            this.CheckOnlineStatus();
            // Both interval bounds are forwarded as given, and no ordering between them is checked
            // here.
            return await ((IMetadataBackend)this._onlineBackend).GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken);
        }
    }
}
