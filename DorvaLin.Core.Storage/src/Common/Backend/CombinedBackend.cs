/*
 * Routes each read, and the smart-tag save, through one fixed sequence: check the login, call
 * Inner, and repeat the identical call on Outer only when Inner fails with a no-connection error.
 * Each override passes its arguments through unchanged, including the cached ETag and the
 * cancellation token. So a caller gets Outer's result only when Inner could not be reached. Any
 * other error, and any error from Outer, reaches the caller unchanged. The private helper applies
 * the same pattern to a loader delegate instead of a named call.
 */
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;
using Backend = LorleRix.Backend.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using VelreRa.Data;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        #region Public methods

        /// <summary>
        /// Returns the public holidays between the two dates, with a null ETag as the default.
        /// </summary>
        public override async Task<PublicHolidayCollection> GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag = null, CancellationToken? cancellationToken = default)
        {
            // Runs outside the try, so a failed login check is never caught and never reaches
            // Outer.
            await CheckLogin(cancellationToken);

            try
            {
                // The exception filter matches only an exception that is both a BackendException
                // and a NoConnectionException. A timeout or a server error from Inner skips Outer
                // and propagates.
                return await Inner.GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                // Gets the same arguments as the Inner call. If Outer also fails, that exception
                // goes to the caller with nothing further to try.
                return await Outer.GetPublicHolidays(startInterval, endInterval, cachedEtag, cancellationToken);
            }
        }

        /// <summary>
        /// Uses the same login-then-fallback order as GetPublicHolidays, but with no ETag argument.
        /// </summary>
        public override async Task<CalendarDuration> GetCalendarDuration(DateTime startDate, DateTime endDate, CancellationToken? cancellationToken = default)
        {
            await CheckLogin(cancellationToken);

            try
            {
                return await Inner.GetCalendarDuration(startDate, endDate, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await Outer.GetCalendarDuration(startDate, endDate, cancellationToken);
            }
        }

       
        /// <summary>
        /// Tries Inner for the full user tag list and falls back to Outer when Inner has no
        /// connection.
        /// </summary>
        public override async Task<UserTagList> GetAllUserTags(string cachedEtag = null, CancellationToken? cancellationToken = default)
        {
            await CheckLogin(cancellationToken);
            try
            {
                return await Inner.GetAllUserTags(cachedEtag, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await Outer.GetAllUserTags(cachedEtag, cancellationToken);
            }
        }
       #endregion
        #region Smart Tags
        /// <summary>
        /// The optional type, source and cachedEtag filters stay null unless given. Either backend
        /// receives them exactly as they came in.
        /// </summary>
        public override async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type = null, string source = null, string cachedEtag = null, CancellationToken? cancellationToken = default)
        {
            await CheckLogin(cancellationToken);

            try
            {
                return await Inner.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await Outer.GetDataObjectSmartTags(objectTypeName, gguid, type, source, cachedEtag, cancellationToken);
            }
        }

        /// <summary>
        /// The write goes to Outer only when the Inner call throws a no-connection error, so this
        /// pattern never sends one request to both backends. The added and removed tag collections
        /// are forwarded as the caller passed them.
        /// </summary>
        public override async Task SaveDataObjectSmartUserTags(ObjectTypeName objectTypeName, GUID gguid, IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags, CancellationToken? cancellationToken = default)
        {
            await CheckLogin(cancellationToken);

            try
            {
                await Inner.SaveDataObjectSmartUserTags(objectTypeName, gguid, addedTags, removedTags, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                // Runs only after Inner has thrown a no-connection error, so this is the single
                // place where the save falls back to Outer.
                await Outer.SaveDataObjectSmartUserTags(objectTypeName, gguid, addedTags, removedTags, cancellationToken);
            }
        }
        #endregion
       
        #region Crafty scripts 

        /// <summary>
        /// The bundle reference and hash are passed to both backends without checks. The token
        /// defaults to null here rather than default, which is the same value for a nullable token.
        /// </summary>
        public override async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            await CheckLogin(cancellationToken);

            try
            {
                return await Inner.GetCraftyScriptBundle(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await Outer.GetCraftyScriptBundle(scriptBundleRef, scriptBundleHash, cachedEtag, cancellationToken);
            }
        }
        #endregion

        #region internal

        /// <summary>
        /// Loads the setting schemas with the same Inner-first, Outer-on-no-connection order.
        /// </summary>
        public override async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            await CheckLogin(cancellationToken);

            try
            {
                return await Inner.GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await Outer.GetCraftyAppSettingSchemas(cachedEtag, cancellationToken);
            }
        }

       
        #endregion

        #region Crafty App Settings

        /// <summary>
        /// appId is passed as given. The result is whatever the first reachable backend reports for
        /// that app.
        /// </summary>
        public override async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            await CheckLogin(cancellationToken);

            try
            {
                return await Inner.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);
            }
            catch (BackendException exception) when (exception is LorleRix.Backend.Exceptions.NoConnectionException)
            {
                return await Outer.GetEffectiveCraftyAppSettings(appId, cachedEtag, cancellationToken);
            }
        }
        #endregion
        #region Option sets

        #region Helper methods

        /// <summary>
        /// Checks login without a cancellation token, then runs the loader against Inner, and
        /// against Outer only when Inner reports that no connection is available.
        /// </summary>
        private async Task<TMetadata> GetMetadataAsync<TMetadata>(Func<IBackend, Task<TMetadata>> loader) where TMetadata : class, IETagObject
        {
            // Calls CheckLogin with no arguments, unlike the public overrides, which pass their
            // token.
            await CheckLogin();
            try
            {
                return await loader(Inner);
            }
            catch (LorleRix.Backend.Exceptions.NoConnectionException)
            {
                // Unlike the overrides, this catch matches the NoConnectionException type
                // directly, without a BackendException filter. The same loader then runs a second
                // time against Outer.
                return await loader(Outer);
            }
        }

        #endregion

        #endregion
    }
}
