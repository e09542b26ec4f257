using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Crafty;
using LorleRix.Backend.Rest.Calls.Crafty.Icons;
using LorleRix.Backend.Rest.Calls.Crafty.Scripting;
using LorleRix.Backend.Rest.Calls.Crafty.Settings;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend
{
    /// <summary>
    /// Base class for online backends that provides a way to run a <see cref="IRestCall"/> against a specific
    /// <see cref="RestBackend{TBackend}"/>.
    /// </summary>
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        /// <summary>
        /// Gets all calendar views for the current user.
        /// </summary>
        /// <returns>A runnable backend command providing the calendar views.</returns>
        public async Task<IViewObjectList> GetCalendarViewListAsync()
        {
            DomainEntity.IViewObjectList calendarViews = await RunCallWithResultAsync(
                new GetCalendarViewListRestCall()
            );

            return calendarViews;
        }

        /// <summary>
        /// Gets a view object for a specified calendar view.
        /// </summary>
        /// <param name="gguid">The viewId as <see cref="GUID"/>.</param>
        ///   <returns>The view object.</returns>
        public async Task<IViewObject> GetViewObjectAsync(GUID gguid)
        {
            DomainEntity.IViewObject viewObject = await RunCallWithResultAsync(
                new GetCalendarViewObjectRestCall(gguid)
            );

            return viewObject;
        }

        /// <summary>
        /// Gets the contents of a dossier collection filtered by several criteria. Use <see cref="ServerFeatures"/> to
        /// find out whether this feature is supported on a given backend. This request will fail with a
        /// <see cref="BackendFailureException"/> if not supported. Use <see cref="GetCollectionAsync(GUID, DateTime, DateTime, IEnumerable{DomainEntity.ObjectTypeName}, string, int, int?, CancellationToken?)"/>
        /// instead if this feature is not supported.
        /// </summary>
        /// <param name="gguid">The root <see cref="GUID"/> of the dossier collection to fetch.</param>
        /// <param name="includeCorporateDossier">Whether to include all <see cref="DomainEntity.ObjectType.Corporate"/>s (true)
        /// or only the given <paramref name="gguid"/>.</param>
        /// <param name="objectTypes">Filter by a collection of <see cref="ObjectTypeName"/>s.</param>
        /// <param name="searchTerm">Filter by a search term.</param>
        /// <param name="page">Which page of the result to fetch.</param>
        /// <param name="entriesPerPage">How many entries should be on a page.</param>
        /// <param name="cancellationToken">An optional <see cref="CancellationToken"/>.</param>
        /// <returns>The resulting <see cref="DomainEntity.DossierDataObjectList"/>, which has some additional information
        /// about paging.</returns>
        public async Task<DataObjectList> GetCollectionDossierAsync(
            GUID gguid,
            bool includeCorporateDossier,
            IEnumerable<DomainEntity.ObjectTypeName> objectTypes,
            string searchTerm,
            int page = 1,
            int entriesPerPage = 20,
            CancellationToken? cancellationToken = null
        )
        {
            // The paging and filter values are passed through unchanged; page defaults to 1 and
            // entriesPerPage to 20, so with the defaults page 2 would cover entries 21 to 40 if
            // pages are counted from one.
            var call = new GetCollectionDossierRestCall(gguid, includeCorporateDossier)
            {
                ObjectTypes = objectTypes,
                SearchTerm = searchTerm,
                Page = page,
                EntriesPerPage = entriesPerPage,
            };
            
            // The call produces a DossierDataObjectList, which keeps its paging information even
            // though the method's declared return type is the wider DataObjectList; callers can
            // cast to read it.
            DomainEntity.DossierDataObjectList dataObjects = await RunCallWithResultAsync(
                call,
                cancellationToken: cancellationToken
            );

            return dataObjects;
        }

        /// <summary>
        /// Gets a list of all appointments that conflict with a given time range.
        /// </summary>
        /// <param name="startTime">The time range start.</param>
        /// <param name="endTime">The time range end.</param>
        /// <param name="permissionOwnerIds">Optionally a list of permission owners that should be checked for the conflicts. If not given, the
        /// current user will be used.</param>
        /// <param name="excludedAppointmentGuid">Optionally ignore conflicts with the appointment identified by this guid - used for editing existing dates.</param>
        /// <param name="cancellationToken">A cancelling token, may be null.</param>
        /// <returns>A list of conflicting appointments</returns>
        /// <exception cref="BackendFailureException">on backend failures</exception>
        public async
        Task<DataObjectList> GetConflictingAppointmentsAsync(
            DateTime startTime,
            DateTime endTime,
            IEnumerable<int> permissionOwnerIds,
            GUID excludedAppointmentGuid,
            CancellationToken? cancellationToken
        )
        {
            // The excluded appointment lets an edited appointment be checked without clashing with
            // its own saved version; permission owners fall back to the current user when none are
            // given.
            DomainEntity.DataObjectList conflictingDatesList = await RunCallWithResultAsync(
                new GetConflictingAppointmentsRestCall(startTime, endTime, permissionOwnerIds, excludedAppointmentGuid),
                cancellationToken
            );

            return conflictingDatesList;
        }

        #region Country Settings

        /// <summary>
        /// Gets the available country settings.
        /// </summary>
        /// <returns>A list of available country settings.</returns>
        public async Task<CountrySettingsObject> GetCountrySettingsAsync(
            CancellationToken? cancellationToken = null,
            string cachedEtag = null
        )
        {
            // Checked before any request is built, so a server without this endpoint fails fast
            // with NotSupportedOnBackendException and no network call is made.
            if (!this.ServerFeatureSet.CountriesEndpoint.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // Passing the cachedEtag allows the request to be shortened when the stored country
            // settings are still current, with the same null handling as the other ETag-aware
            // requests.
            var countrySettings = await this.RunCallWithResultAsync(
                new GetCountrySettingsRestCall(),
                cancellationToken: cancellationToken,
                cachedEtag: cachedEtag
            );

            return countrySettings;
        }

        #endregion Country Settings

        #region Crafty

        #region Crafty App Settings

        /// <summary>
        /// Gets the app settings schemas for all available Crafty apps.
        /// </summary>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <param name="cachedEtag">An optional ETag to compare with the current version in order to prevent
        /// unnecessary calls. If null, no optimization is performed and the request is run as usual.</param>
        /// <returns>An object containing the schemas keyed by the app IDs.</returns>
        public async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemasAsync(
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // The schemas and the values share one feature flag, so both methods become available
            // or unavailable together; keep them in step if the flag is split.
            if (!this.ServerFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            var result = await this.RunCallWithResultAsync(
                new GetCraftyAppSettingSchemasRestCall(),
                cancellationToken: cancellationToken,
                cachedEtag: cachedEtag
            );

            return result;
        }

        /// <summary>
        /// Gets the set app setting values for the supplied app ID. If no app settings have been set for the app in
        /// the given scope, an empty object is returned.
        /// </summary>
        /// <param name="appId">The app ID for which to get the app settings.</param>
        /// <param name="scope">The scope, determining whether user- or organization-wide settings are retrieved.</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <param name="cachedEtag">An optional ETag to compare with the current version in order to prevent
        /// unnecessary calls. If null, no optimization is performed and the request is run as usual.</param>
        public async Task<CraftyAppSettingValues> GetCraftyAppSettingValuesAsync(
            string appId,
            CraftyAppSettingScope scope,
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // Same gate as the schema request: values are only fetched when the settings endpoints
            // exist on this server, otherwise the caller gets NotSupportedOnBackendException
            // instead of a backend failure.
            if (!this.ServerFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            var result = await this.RunCallWithResultAsync(
                new GetCraftyAppSettingValuesRestCall(appId, scope),
                cancellationToken: cancellationToken,
                cachedEtag: cachedEtag
            );

            return result;
        }

        #endregion Crafty App Settings

        /// <summary>
        /// Gets details of the apps.json object containing all available Crafty apps.
        /// </summary>
        /// <param name="whitelistedApps">An optional list of URIs for apps which should never be filtered out.</param>
        /// <param name="targetClients">An optional list of clients for which to return apps. If empty, all apps will
        /// be returned regardless of their configured target clients.</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <param name="cachedEtag">An optional ETag to compare with the current version in order to prevent
        /// unnecessary calls. If null, no optimization is performed and the request is run as usual.</param>
        public async Task<CraftyAppsJson> GetAppsJsonAsync(
            IEnumerable<string> whitelistedApps,
            IEnumerable<TargetClient> targetClients,
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // Unlike the other Crafty requests there is no feature check here, so this request is
            // sent to every server and any lack of support surfaces as whatever the call itself
            // throws.
            var result = await RunCallWithResultAsync(
                new GetAppsJsonRestCall(whitelistedApps, targetClients),
                cachedEtag: cachedEtag,
                cancellationToken: cancellationToken
            );

            return result;
        }

        /// <summary>
        /// Gets details of the Crafty apps version object. This object contains the version number of the apps.json 
        /// object.
        /// </summary>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <param name="cachedEtag">An optional ETag to compare with the current version in order to prevent
        /// unnecessary calls. If null, no optimization is performed and the request is run as usual.</param>
        /// <returns>The Crafty apps version object containing the current version number of apps.json.</returns>
        public async Task<CraftyAppsVersion> GetCraftyAppsVersionAsync(
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // The version object is what lets a client decide whether apps.json needs fetching
            // again, and it is refused up front on servers that do not report the version
            // endpoint.
            if (!this.ServerFeatureSet.CraftyAppsVersionEndpoint.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            var result = await RunCallWithResultAsync(
                new GetCraftyAppsVersionRestCall(),
                cachedEtag: cachedEtag,
                cancellationToken: cancellationToken
            );

            return result;
        }

        #region Crafty Icons

        /// <summary>
        /// Gets the bytes of a Crafty icon specified by the supplied icon reference. This will return the bytes of the
        /// largest icon with a DPI factor of at most the DPI factor supplied as part of the icon reference.
        /// </summary>
        /// <param name="iconReference">The Crafty icon reference.</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <param name="cachedEtag">An optional ETag to compare with the current version in order to prevent
        /// unnecessary calls. If null, no optimization is performed and the request is run as usual.</param>
        /// <returns>The bytes and the ETag of the icon or null if the icon has not changed since the version
        /// matching the supplied ETag.</returns>
        public async Task<StreamWithETag> GetCraftyIconAsync(
            CraftyIconReference iconReference,
            CancellationToken? cancellationToken = null,
            string cachedEtag = null)
        {
            // Single icon downloads and icon package downloads are separate features; a server may
            // support one without the other, so each method checks only its own flag.
            if (!this.ServerFeatureSet.CraftyIconDownloading.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // When cachedEtag still matches, the documented result is null rather than a stream,
            // so callers must handle a null StreamWithETag as "unchanged".
            var result = await RunCallWithResultAsync(
                new Rest.Calls.Crafty.Icons.GetCraftyIconRestCall(iconReference),
                cancellationToken: cancellationToken,
                cachedEtag: cachedEtag
            );

            return result;
        }

        /// <summary>
        /// Gets the bytes of multiple Crafty icons specified via their Crafty icon reference collection. For each icon
        /// reference, the bytes of the largest icon with a DPI factor of at most the DPI factor supplied will be
        /// included in the returned collection.
        /// </summary>
        /// <param name="iconReferences">A collection of Crafty icon references.</param>
        /// <param name="cancellationToken">An optional cancellation token for the request.</param>
        /// <returns>A Crafty icon package containing a collection of Crafty icons.</returns>
        public async Task<CraftyIconPackage> GetCraftyIconsAsync(
            IEnumerable<CraftyIconReference> iconReferences,
            CancellationToken? cancellationToken = null)
        {
            // Gated on package downloading, not on single icon downloading; callers on servers
            // without it need to fall back to fetching icons one by one.
            if (!this.ServerFeatureSet.CraftyIconPackageDownloading.IsAvailable)
            {
                throw new NotSupportedOnBackendException();
            }

            // No cachedEtag is passed for packages, so every call transfers the full set of
            // requested icons.
            var result = await this.RunCallWithResultAsync(
                new GetCraftyIconPackageRestCall(iconReferences),
                cancellationToken: cancellationToken
            );

            return result;
        }

        #endregion Crafty Icons

        #region Crafty Script Bundles

        /// <summary>
        /// Gets the bytes of a Crafty script bundle. The same script bundle may be downloaded multiple times and result in
        /// different binaries.
        /// </summary>
        /// <param name="scriptBundleRef">The name of the script bundle as supplied as part of a CraftyAppData block</param>
        /// <param name="cancellationToken">A cancellation token</param>
        /// <param name="cachedEtag">An ETag corresponding to a downloaded script bundle. If set and still valid, the download will be shortened and Null returned.</param>
        /// <returns>A <see cref="CraftyScriptBundle"/> containing the binary contents of the script bundle.</returns>
        /// <exception cref="BackendFailureException">Thrown via the <see cref="RestBackend{TBackend}"/> in different circumstances</exception>
        public async Task<CraftyScriptBundle> GetCraftyScriptBundleAsync(
            string scriptBundleRef,
            System.Threading.CancellationToken? cancellationToken,
            string cachedEtag = null)
        {
            // No feature check is made before this request, and a still-valid cachedEtag yields a
            // null result instead of bundle contents.
            var result = await RunCallWithResultAsync(
                new GetCraftyScriptBundleRestCall(scriptBundleRef),
                cancellationToken: cancellationToken,
                cachedEtag: cachedEtag
            );

            return result;
        }

        #endregion Crafty Script Bundles

        #endregion Crafty
    }
}
