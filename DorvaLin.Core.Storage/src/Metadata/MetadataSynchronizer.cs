/*
 * Refreshes client metadata through loaders from a repository in two parallel phases. The first
 * phase loads independent metadata together with the Crafty definitions, the app setting schemas,
 * the smart search settings and the dossier settings. Their results decide which object type
 * names, script bundles, app ids and server property groups the second phase loads. The public
 * entry point lets only one run proceed at a time and cancels the run when the session raises
 * Finished. Required loaders pass their failures up and abort the run, while optional loaders log
 * the failure and return a not-updated result that yields null.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelreRa.Logging;
using VelreRa.Util;

using JetBrains.Annotations;

using Newtonsoft.Json;

using DorvaLin.Core.Base.Exceptions;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server.Property;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Storage.Metadata.Loading;
using DorvaLin.Core.Storage.Metadata.Loading.Entities;

using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

#endregion

namespace DorvaLin.Core.Storage.Metadata
{
    internal class MetadataSynchronizer : IMetadataSynchronizer
    {
        private static readonly ILogger Logger = LogManager.Get<MetadataSynchronizer>();

        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        private readonly ISession _session;

        private readonly IMetadataLoaderRepository _loaderRepository;

        private readonly IServerSettingsPropertyLoader _serverSettingsPropertyLoader;

        /// <summary>
        /// Initial count 1 means at most one synchronization runs at a time. Later callers wait
        /// here until the running one releases the slot or until their own session finishes.
        /// </summary>
        private readonly SemaphoreSlim _synchronizationSemaphore = new SemaphoreSlim(1);

        public MetadataSynchronizer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session, IMetadataLoaderRepository metadataLoaderRepository, IServerSettingsPropertyLoader serverSettingsPropertyLoader)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _session = session;
            _loaderRepository = metadataLoaderRepository;
            _serverSettingsPropertyLoader = serverSettingsPropertyLoader;
        }

        /// <summary>
        /// No exception leaves this method. Cancellation is swallowed and other failures are
        /// logged, and both end in a false result with SynchronizedCraftyDefinitions.None.
        /// </summary>
        public async Task<MetadataSynchronizationResult> SynchronizeAsync()
        {
            // Locally scoped CancellationTokenSource to cancel this refresh operation.
            // Notifies the synchronization process if the session has finished.
            var cancellationTokenSource = new CancellationTokenSource();

            // This captures this call's token source, so each run is cancelled only by its own
            // subscription.
            void CancelIfSessionFinished(Object sender, EventArgs eventArgs)
            {
                cancellationTokenSource.Cancel();
            }

            // The handler is subscribed before waiting for the semaphore, so a session that ends
            // while this call is still queued also cancels the wait.
            _session.Finished += CancelIfSessionFinished;

            try
            {
                // If the wait is cancelled, the outer catch handles the
                // OperationCanceledException. Release is skipped in that case, because the inner
                // try, and so its finally, is entered only after the slot was acquired.
                await _synchronizationSemaphore.WaitAsync(cancellationTokenSource.Token);
                try
                {
                    // This may be interrupted by the session finishing.
                    return await SynchronizeAsync(cancellationTokenSource.Token);
                }
                catch (OperationCanceledException) { }
                catch (Exception exception)
                {
                    // Failures from required loaders end up here, for example a
                    // NoConnectionException unwrapped by the generic SynchronizeAsync or the
                    // InvalidOperationException for invalid Crafty definitions.
                    Logger.Error("Metadata synchronization failed.", exception);
                }
                finally
                {
                    // Release semaphore before unregistering the session.
                    _synchronizationSemaphore.Release();
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Unsubscribing in every outcome keeps the session from cancelling a token source
                // that belongs to a run that has already returned.
                _session.Finished -= CancelIfSessionFinished;
            }

            // This is reached only after cancellation or a logged failure.
            return new MetadataSynchronizationResult(false, SynchronizedCraftyDefinitions.None);
        }

        /// <summary>
        /// Phase one starts all its tasks before awaiting them. Four of them are kept in variables
        /// because their results feed phase two. Task.WhenAll waits for every task and then throws
        /// if any faulted, so one failed required load stops the run before phase two begins.
        /// </summary>
        private async Task<MetadataSynchronizationResult> SynchronizeAsync(CancellationToken cancellationToken)
        {
            // Parallelized loading (including refreshing) of metadata
            var synchronizedCraftyDefinitionsTask = SynchronizeCraftyDefinitionsAsync(cancellationToken);

            var craftyAppSettingSchemasTask = SynchronizeEffectiveCraftyAppSettingSchemasAsync(cancellationToken);
            var smartSearchSettingsTask = SynchronizeOptionalAsync(_loaderRepository.SmartSearchSettings, cancellationToken);
            var dossierSettingsTask = SynchronizeAsync(_loaderRepository.DossierSettings, cancellationToken);

            await Task.WhenAll(
                    synchronizedCraftyDefinitionsTask,
                    craftyAppSettingSchemasTask,
                    smartSearchSettingsTask,
                    dossierSettingsTask,

                    SynchronizeAsync(_loaderRepository.GeneralSettings, cancellationToken),
                    SynchronizeAsync(_loaderRepository.UserSelf, cancellationToken),
                    SynchronizeAsync(_loaderRepository.Users, cancellationToken),
                    SynchronizeAsync(_loaderRepository.Groups, cancellationToken),
                    SynchronizeAsync(_loaderRepository.Resources, cancellationToken),
                    SynchronizeAsync(_loaderRepository.ServerVersion, cancellationToken),
                    SynchronizeOptionalAsync(_loaderRepository.UserTags, cancellationToken),
                    SynchronizeAsync(_loaderRepository.ServerLanguages, cancellationToken),
                    SynchronizeOptionalAsync(_loaderRepository.CurrencySettings, cancellationToken),
                    SynchronizeOptionalAsync(_loaderRepository.CountrySettings, cancellationToken),
                    SynchronizePublicHolidaysAsync(cancellationToken)
                );

            // These tasks have already completed, so the awaits only pull out their results.
            var craftyDefinitions = await synchronizedCraftyDefinitionsTask;

            var craftyAppSettingSchemas = await craftyAppSettingSchemasTask;

            var smartSearchSettingsRefreshResult = await smartSearchSettingsTask;
            // Smart search settings are optional, so reading them goes through the safe variant,
            // which turns any failure into null. Dossier settings below are required, so a failure
            // while reading them propagates.
            var smartSearchSettings = await GetRefreshedMetadataSafeAsync(smartSearchSettingsRefreshResult);

            var dossierSettingsRefreshResult = await dossierSettingsTask;
            var dossierSettings = await dossierSettingsRefreshResult.GetRefreshedMetadataAsync();

            // The collected names decide which per-type loads phase two runs.
            var objectTypeNames = CollectObjectTypeNames(craftyDefinitions.ReferencedObjectTypes, smartSearchSettings, dossierSettings);

            // Every task here depends on phase-one results: the object type names, the setting
            // schemas, the script bundles or the property groups referenced by scripting.
            await Task.WhenAll(
                    SynchronizeAsync(_loaderRepository.UsersWithForeignAccess(objectTypeNames), cancellationToken),
                    SynchronizeAsync(_loaderRepository.GroupsWithForeignAccess(objectTypeNames), cancellationToken),
                    SynchronizeAsync(_loaderRepository.ResourcesWithForeignAccess(objectTypeNames), cancellationToken),

                    SynchronizeAsync(_loaderRepository.ObjectTypeMetadata(objectTypeNames), cancellationToken),
                    SynchronizeAddressFieldRelationsAsync(objectTypeNames, cancellationToken),
                    SynchronizeEffectiveCraftyAppSettingsAsync(craftyAppSettingSchemas, cancellationToken),
                    SynchronizeCraftyScriptBundlesAsync(craftyDefinitions.ScriptBundles, cancellationToken),
                    SynchronizeSyncInfoAsync(objectTypeNames, cancellationToken),
                    SynchronizeServerPropertiesAsync(objectTypeNames, craftyDefinitions.ReferencedServerProperties, cancellationToken)
                );

            // A true result means both phases completed; the definitions carry the flag that says
            // whether they changed.
            return new MetadataSynchronizationResult(true, craftyDefinitions);
        }

        /// <summary>
        /// Any exception while reading the refreshed metadata is swallowed and turned into null,
        /// the default for the class constraint.
        /// </summary>
        private async Task<TMetadata> GetRefreshedMetadataSafeAsync<TMetadata>([NotNull] MetadataLoaderRefreshResult<TMetadata> result) where TMetadata : class, IETagObject
        {
            try
            {
                return await result.GetRefreshedMetadataAsync();
            }
            catch { return default; }
        }

        /// <summary>
        /// Crafty's referenced types are always included. Smart search types are added only when
        /// the settings exist, are active and list types, and dossier types only when present.
        /// Duplicates are removed, so Crafty [A, B] with smart search [B, C] gives A, B and C.
        /// </summary>
        private IReadOnlyCollection<ObjectTypeName> CollectObjectTypeNames([NotNull] IReadOnlyCollection<ObjectType> craftyReferencedObjectTypes, SmartSearchSettingsObject smartSearchSettings, DossierSettingsObject dossierSettings)
        {
            var objectTypeNameQuery = craftyReferencedObjectTypes.Select(objectType => objectType.Name).AsEnumerable();

            if (smartSearchSettings != null && smartSearchSettings.IsActive && smartSearchSettings.ObjectTypes != null)
            {
                objectTypeNameQuery = objectTypeNameQuery.Concat(smartSearchSettings.ObjectTypes);
            }
            if (dossierSettings != null && dossierSettings.AvailableObjectTypes != null)
            {
                objectTypeNameQuery = objectTypeNameQuery.Concat(dossierSettings.AvailableObjectTypes);
            }

            return objectTypeNameQuery.Distinct().ToArray();
        }

        /// <summary>
        /// Address field relations are loaded only when Address is among the collected object
        /// types, and through the required path.
        /// </summary>
        private async Task SynchronizeAddressFieldRelationsAsync([NotNull] IReadOnlyCollection<ObjectTypeName> objectTypeNames, CancellationToken cancellationToken)
        {
            if (objectTypeNames.Contains(ObjectTypeNames.Address))
            {
                await SynchronizeAsync(_loaderRepository.AddressFieldRelations, cancellationToken);
            }
        }

        /// <summary>
        /// This is a required load. If the refreshed entity or its Definitions is null, the method
        /// throws and the whole run fails. Missing scripting or web API sections become an empty
        /// property list and an empty content hash.
        /// </summary>
        private async Task<SynchronizedCraftyDefinitions> SynchronizeCraftyDefinitionsAsync(CancellationToken cancellationToken)
        {
            var craftyDefinitionsLoader = _loaderRepository.CraftyDefinitions;
            var craftyDefinitionsRefreshResult = await SynchronizeAsync(craftyDefinitionsLoader, cancellationToken);
            var refreshedEntities = await craftyDefinitionsRefreshResult.GetRefreshedMetadataAsync();

            var craftyDefinitions = refreshedEntities?.Definitions;
            if (craftyDefinitions == null) { throw new InvalidOperationException("Refreshed Crafty definitions are not valid."); }

            // Updated is true only when the loader reports
            // MetadataLoaderRefreshResultType.Updated, not for any other refresh type.
            return new SynchronizedCraftyDefinitions(
                updated: craftyDefinitionsRefreshResult.Type == MetadataLoaderRefreshResultType.Updated,
                version: craftyDefinitions.Version,
                referencedObjectTypes: craftyDefinitions.ReferencedObjectTypes,
                objectTypeDefinitions: craftyDefinitions.ObjectTypeDefinitions.Values.ToArray(),
                scriptBundles: GetScriptBundleDefinitions(craftyDefinitions).ToArray(),
                referencedIcons: craftyDefinitions.ReferencedIcons,
                customWidgets: craftyDefinitions.CustomWidgets.Values.ToArray(),
                referencedServerProperties: craftyDefinitions.Scripting?.AccessedPropertyGroups ?? Array.Empty<string>(),
                apiPackageContentHash: craftyDefinitions.WebApi?.ContentPackageHash ?? string.Empty);
        }

        /// <summary>
        /// Yields lazily and is materialized by ToArray above. It yields each in-app's
        /// ScriptModules that has at least one name and a non-empty Ref, then the global libraries
        /// when their Ref is non-empty.
        /// </summary>
        private IEnumerable<ScriptingBundleDefinition> GetScriptBundleDefinitions([NotNull] CraftyDefinitions definitions)
        {
            var moduleBundles = definitions.InApps.Values
                .Select(app => app.ScriptModules)
                .Where(bundle => bundle?.Names?.Any() == true && !String.IsNullOrEmpty(bundle.Ref));

            foreach (var modules in moduleBundles)
            {
                yield return modules;
            }

            if (!String.IsNullOrEmpty(definitions.Scripting?.GlobalLibraries?.Ref))
            {
                yield return definitions.Scripting.GlobalLibraries;
            }
        }

        /// <summary>
        /// The loader is required, but the refreshed schemas may still be null. The consumer below
        /// handles that case.
        /// </summary>
        private async Task<CraftyAppSettingSchemas> SynchronizeEffectiveCraftyAppSettingSchemasAsync(CancellationToken cancellationToken)
        {
            var craftyAppSettingSchemasRefreshResult = await SynchronizeAsync(_loaderRepository.CraftyAppSettingSchemas, cancellationToken);

            return await craftyAppSettingSchemasRefreshResult.GetRefreshedMetadataAsync();
        }

        private async Task SynchronizeEffectiveCraftyAppSettingsAsync(CraftyAppSettingSchemas craftyAppSettingSchemas, CancellationToken cancellationToken)
        {
            // Null schemas give no app ids and so no loads. When the schemas are present, Apps
            // itself is dereferenced without a check.
            var appIds = craftyAppSettingSchemas?.Apps.Keys;
            // There is one optional load per app id, so a failure for one app is logged and does
            // not affect the others.
            var effectiveCraftyAppSettingsTasks = (appIds ?? Enumerable.Empty<string>())
                .Select(appId => SynchronizeOptionalAsync(_loaderRepository.EffectiveCraftyAppSettings(appId), cancellationToken));

            await Task.WhenAll(effectiveCraftyAppSettingsTasks);
        }

        private async Task SynchronizeCraftyScriptBundlesAsync(IReadOnlyCollection<ScriptingBundleDefinition> scriptBundles, CancellationToken cancellationToken)
        {
            // Each bundle is requested by its Ref and Hash as an optional load, so a missing
            // bundle does not fail the run.
            var synchronizeCraftyScriptBundlesTasks = scriptBundles.Select(bundle =>
                SynchronizeOptionalAsync(_loaderRepository.CraftyScriptBundle(bundle.Ref, bundle.Hash), cancellationToken));

            await Task.WhenAll(synchronizeCraftyScriptBundlesTasks);
        }

        private async Task SynchronizePublicHolidaysAsync(CancellationToken cancellationToken)
        {
            // The interval around today comes from DateTimeUtils with 5 and 5 as arguments.
            var (start, end) = DateTimeUtils.GetYearsInterval(_dateTimeInfoProvider.Today, 5, 5);
            // Moving the end back one second turns a boundary such as 00:00:00 into 23:59:59 of
            // the day before, so the requested range ends inside the interval.
            end = end.AddSeconds(-1);

            await SynchronizeOptionalAsync(_loaderRepository.PublicHolidays(start, end), cancellationToken);
        }

        private async Task SynchronizeSyncInfoAsync([NotNull] IReadOnlyCollection<ObjectTypeName> objectTypeNames, CancellationToken cancellationToken)
        {
            // Sync info is requested only for appointments, and only when Appointment is among the
            // collected object types.
            if (objectTypeNames.Contains(ObjectTypeNames.Appointment))
            {
                await SynchronizeAsync(_loaderRepository.SyncInfo(ObjectTypeNames.Appointment), cancellationToken);
            }
        }

        private async Task SynchronizeServerPropertiesAsync([NotNull] IReadOnlyCollection<ObjectTypeName> objectTypeNames, [NotNull] IReadOnlyCollection<String> additionalServerProperties, CancellationToken cancellationToken)
        {
            // The property groups derived from the object types are joined with those that Crafty
            // scripting accesses. Duplicates are not removed here.
            var references = _serverSettingsPropertyLoader.GetPropertyGroups(objectTypeNames).Concat(additionalServerProperties);

            await SynchronizeAsync(_loaderRepository.ServerProperties(references), cancellationToken);
        }

        /// <exception cref="OperationCanceledException"/>
        private async Task<MetadataLoaderRefreshResult<TMetadata>> SynchronizeAsync<TMetadata>(IMetadataLoader<TMetadata> loader, CancellationToken cancellationToken) where TMetadata : class, IETagObject
        {
            try
            {
                return await loader.RefreshAsync(cancellationToken);
            }
            catch (MetadataNotSupportedException)
            {
                return MetadataLoaderRefreshResult<TMetadata>.CreateNotUpdated(() => Task.FromResult<TMetadata>(default));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // A NoConnectionException wrapped as the inner exception is thrown by itself, so
                // callers see the connection failure rather than its wrapper.
                if (exception.InnerException is NoConnectionException innerException)
                {
                    throw innerException;
                }
                throw;
            }
        }

        /// <exception cref="OperationCanceledException"/>
        private async Task<MetadataLoaderRefreshResult<TMetadata>> SynchronizeOptionalAsync<TMetadata>(IMetadataLoader<TMetadata> loader, CancellationToken cancellationToken) where TMetadata : class, IETagObject
        {
            try
            {
                return await loader.RefreshAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so that a finished session still stops the run even
                // while optional loads are in progress.
                throw;
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to synchronize optional metadata", exception);
                return MetadataLoaderRefreshResult<TMetadata>.CreateNotUpdated(() => Task.FromResult<TMetadata>(default));
            }
        }
    }
}
