/*
 * Runs one metadata synchronization pass. The apps definitions and the app setting schemas are
 * fetched first, in parallel, and their results are kept in instance fields. Only then are the
 * remaining synchronizers built, reading those fields, and started together with an object type
 * metadata sync for any newly referenced types. Sync awaits all of them and returns true, or
 * returns false without doing any work for a ModifiedObjects request. The fields are rewritten on
 * every pass, so each pass hands on only its own results.
 */
namespace DorvaLin.Core.Storage.Metadata.Synchronization {

    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Util;
    using DorvaLin.Core.Base;
    using DorvaLin.Core.Base.Feature;
    using DorvaLin.Core.Base.Interface;
    using DorvaLin.Core.Base.Interface.DeviceInfo;
    using DorvaLin.Core.Base.Session;
    using DorvaLin.Core.DSL.Model;
    using DorvaLin.Core.DSL.Model.Definition;
    using DorvaLin.Core.DSL.Model.InApp;
    using DorvaLin.Core.DSL.Model.Scripting;
    using DorvaLin.Core.Storage.Common.Backend;
    using DorvaLin.Core.Storage.Common.DatabaseHandler;
    using DorvaLin.Core.Storage.Common.Sync;
    using DorvaLin.Core.Storage.LocalFileStorage;
    using DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Synchronization;
    using LorleRix.Backend;
    using LorleRix.Backend.Server.Feature;
    using System;

    public sealed class MetadataSynchronizationProcess : IMetadataSynchronizationProcess {
        private readonly ILocalBackend _localBackend;
        private readonly IMetadataDatabaseHandler _metadataDatabaseHandler;
        private readonly IDataObjectDatabaseHandler _dataObjectDatabaseHandler;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IOnlineBackend _onlineBackend;
        private readonly IFeatureSet _featureSet;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IDeviceDependentSizeCalculator _deviceDependentSizeCalculator;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IScriptingDefinitionRepository _scriptingDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ISession _session;

        /// <summary>
        /// Per-pass results of SyncCraftyAppsAsync. They stay null until a pass reaches that step,
        /// are replaced on each pass and are handed to the synchronizers built afterwards.
        /// </summary>
        private List<ObjectTypeName> _newObjectTypeNames;
        private IDictionary<string, InAppDefinition> _newApps;
        private List<ScriptingBundleDefinition> _newScriptBundleDefinitions;
        
        /// <summary>
        /// Created once and then only cleared and refilled, so the same list instance reaches
        /// EffectiveCraftyAppSettingsSynchronizer, which is built after the refill.
        /// </summary>
        private readonly List<string> _appIdsWithSettings = new List<string>();

        public MetadataSynchronizationProcess(IMetadataDatabaseHandler metadataDatabaseHandler, IDataObjectDatabaseHandler dataObjectDatabaseHandler,
                                              IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                              IOnlineBackend onlineBackend, ILocalBackend localBackend, IFeatureSet featureSet,
                                              IDateTimeInfoProvider dateTimeInfoProvider, IOfflineFileRepository offlineFileRepository,
                                              IDeviceDependentSizeCalculator deviceDependentSizeCalculator,
                                              IDeviceInfoProvider deviceInfoProvider,
                                              IScriptingDefinitionRepository scriptingDefinitionRepository, IServerFeatureSet serverFeatureSet,
                                              ISession session) {
            _metadataDatabaseHandler = metadataDatabaseHandler;
            _dataObjectDatabaseHandler = dataObjectDatabaseHandler;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _onlineBackend = onlineBackend;
            _localBackend = localBackend;
            _featureSet = featureSet;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _offlineFileRepository = offlineFileRepository;
            _deviceDependentSizeCalculator = deviceDependentSizeCalculator;
            _deviceInfoProvider = deviceInfoProvider;
            _scriptingDefinitionRepository = scriptingDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _session = session;
        }

        /// <summary>
        /// A ModifiedObjects request returns false at once with nothing fetched; every other type
        /// runs the full pass. Any task that throws makes the awaited WhenAll throw, so true is
        /// returned only when all steps finished.
        /// </summary>
        public async Task<bool> Sync(SyncType syncType = SyncType.MetadataSyncForModifiedObjectTypes, CancellationToken? cancellationToken = null) {
            if (syncType == SyncType.ModifiedObjects) {
                return false;
            }

            // Must finish before CreateMetadataSynchronizers runs. Several synchronizers take
            // _newObjectTypeNames, _newScriptBundleDefinitions, _newApps or _appIdsWithSettings,
            // which these two tasks set.
            await Task.WhenAll(SyncCraftyAppsAsync(cancellationToken), SyncCraftyAppSettingSchemasAsync(cancellationToken));

            // Checked again here so that a cancellation during the first stage stops the pass
            // before any synchronizer is created.
            cancellationToken?.ThrowIfCancellationRequested();

            // ToList forces the lazy sequence, so each synchronizer is constructed and its Run
            // started in order. The resulting tasks are awaited together rather than one after
            // another.
            var syncTasks = CreateMetadataSynchronizers()
                            .Select(synchronization => synchronization.Run(cancellationToken))
                            .ToList();

            // The object type metadata sync is added only when at least one type name was
            // collected.
            if (_newObjectTypeNames?.Any() == true) {
                syncTasks.Add(SyncObjectTypeMetaData(_newObjectTypeNames, cancellationToken));
            }

            await Task.WhenAll(syncTasks);
            return true;
        }
        
        /// <summary>
        /// Runs the apps synchronizer and then reads back its updated definitions. From them it
        /// derives the per-pass state: the referenced object type names, the script bundles to
        /// download and the app map.
        /// </summary>
        private async Task SyncCraftyAppsAsync(CancellationToken? cancellationToken) {
            var appsSynchronizer = IOC.Construct<AppsJsonSynchronizer>();
            await appsSynchronizer.Run(cancellationToken);
            var updateDefinitions = await appsSynchronizer.GetUpdatedDefinitionsAsync();

            _newObjectTypeNames = GetReferencedObjectTypeNames(updateDefinitions).ToList();
            _newScriptBundleDefinitions = new List<ScriptingBundleDefinition>();

            // With no InApps the sequence is empty. An app whose ScriptModules is null yields a
            // null entry, which the check below drops.
            var moduleBundleDefinitions = updateDefinitions.InApps?.Values.Select(app => app.ScriptModules) ?? Enumerable.Empty<ScriptingModuleBundleDefinition>();
            foreach (var moduleBundleDefinition in moduleBundleDefinitions) {
                // A module bundle is kept only when it lists at least one name and has a non-empty
                // Ref. If either is missing, the bundle is left out.
                if ((moduleBundleDefinition?.Names?.Any()).GetValueOrDefault() && !string.IsNullOrEmpty(moduleBundleDefinition.Ref)) {
                    _newScriptBundleDefinitions.Add(moduleBundleDefinition);
                }
            }

            // The global libraries bundle is added after the app bundles, and only when its Ref is
            // non-empty.
            if (!string.IsNullOrEmpty(updateDefinitions.Scripting?.GlobalLibraries?.Ref)) {
                _newScriptBundleDefinitions.Add(updateDefinitions.Scripting.GlobalLibraries);
            }

            _newApps = updateDefinitions.InApps;
        }

        private async Task SyncCraftyAppSettingSchemasAsync(CancellationToken? cancellationToken) {
            // Cleared before the feature check, so a server without the settings endpoints leaves
            // the list empty instead of keeping ids from an earlier pass.
            _appIdsWithSettings.Clear();

            if (!_serverFeatureSet.CraftyAppSettingsEndpoints.IsAvailable) {
                return;
            }

            var synchronizer = new CraftyAppSettingSchemasSynchronizer(_onlineBackend, _localBackend, _serverFeatureSet);

            await synchronizer.Run(cancellationToken);

            var schemas = await synchronizer.GetEntityAsync();
            // Only the app ids, the keys of Apps, are kept; a null schema result adds none.
            _appIdsWithSettings.AddRange(schemas?.Apps.Keys ?? Enumerable.Empty<string>());
        }

        /// <summary>
        /// Smart search types are merged in only when its settings exist, are active and list
        /// object types. Example: referenced types A, B, A with no active smart search give A, B;
        /// with active smart search types B, C they give A, B, C.
        /// </summary>
        private IEnumerable<ObjectTypeName> GetReferencedObjectTypeNames(DefinitionCollection updateDefinitions) {
            // update for objects that are only referenced in the definitions
            if (_session.Settings.SmartSearch is null || !_session.Settings.SmartSearch.IsActive || _session.Settings.SmartSearch.ObjectTypes == null) {
                return updateDefinitions.ReferencedObjectTypes.Select(type => type.Name).Distinct();
            }

            return updateDefinitions.ReferencedObjectTypes.Select(type => type.Name).Union(_session.Settings.SmartSearch.ObjectTypes).Distinct();
        }

        /// <summary>
        /// Builds a synchronizer for exactly the given type names and awaits its run.
        /// </summary>
        private async Task SyncObjectTypeMetaData(IReadOnlyCollection<ObjectTypeName> objectTypeNames, CancellationToken? cancellationToken) {
            var synchronizer = new ObjectTypeMetaDataSynchronizer(objectTypeNames, _objectTypeDefinitionRepository, _onlineBackend, _localBackend,
                                                                  _dataObjectDatabaseHandler, _serverFeatureSet);
            await synchronizer.Run(cancellationToken);
        }

        /// <summary>
        /// Built lazily by yield, so each synchronizer reads the per-pass fields at the moment the
        /// enumeration in Sync reaches it. The fixed order here is also the order in which their
        /// Run calls start.
        /// </summary>
        private IEnumerable<ISynchronizer> CreateMetadataSynchronizers() {
            yield return new AddressFieldRelationsSynchronizer(_onlineBackend, _localBackend);
            yield return new GeneralSettingsSynchronizer(_onlineBackend, _localBackend);
            yield return new DossierSettingsSynchronizer(_onlineBackend, _localBackend, _featureSet);
            yield return new SmartSearchSettingsSynchronizer(_onlineBackend, _localBackend);
            yield return new UserSelfSynchronizer(_onlineBackend, _localBackend);
            yield return new UsersSynchronizer(_onlineBackend, _localBackend);
            yield return new UsersWithObjectTypesSynchronizer(_onlineBackend, _localBackend, _newObjectTypeNames, _featureSet);
            yield return new GroupsSynchronizer(_onlineBackend, _localBackend);
            yield return new GroupsWithObjectTypesSynchronizer(_onlineBackend, _localBackend, _newObjectTypeNames, _featureSet);
            yield return new ResourcesSynchronizer(_onlineBackend, _localBackend);
            yield return new ResourcesWithObjectTypesSynchronizer(_onlineBackend, _localBackend, _newObjectTypeNames, _featureSet);
            yield return new ServerVersionSynchronizer(_onlineBackend, _localBackend);
            yield return new TagListSynchronizer(_onlineBackend, _localBackend, _featureSet);
            yield return new PublicHolidaysSynchronizer(_onlineBackend, _localBackend, _dateTimeInfoProvider);
            // Constructed through IOC rather than from this class's own dependencies.
            yield return IOC.Construct<ServerPropertySynchronizer>();
            yield return new CraftyScriptBundleSynchronizer(_onlineBackend, _localBackend, _scriptingDefinitionRepository, _newScriptBundleDefinitions);
            yield return new AppIconSynchronizer(_onlineBackend, _offlineFileRepository, _deviceDependentSizeCalculator, _deviceInfoProvider, _serverFeatureSet, _newApps);
            yield return new ServerSupportedLanguagesSynchronizer(_onlineBackend, _localBackend);
            yield return new CurrencySettingsSynchronizer(_onlineBackend, _localBackend, _serverFeatureSet);
            yield return new CountrySettingsSynchronizer(_onlineBackend, _localBackend, _serverFeatureSet);
            yield return new ObjectTypeIconSynchronizer(_onlineBackend, _offlineFileRepository, _deviceDependentSizeCalculator, _featureSet,
                                                        _objectTypeDefinitionRepository, _metadataDatabaseHandler);
            yield return new EffectiveCraftyAppSettingsSynchronizer(_onlineBackend, _localBackend, _serverFeatureSet, _appIdsWithSettings);
        }
    }
}
